/*
 * Declares no fields or methods of its own.
 */
using UnityEngine;

public class LevelSelectButtonMarker : MonoBehaviour {
}
