/*
 * Holds a target time in seconds and a KnightMotion movement style.
 */
using UnityEngine;

public class SpecialTrackTimeInState : MonoBehaviour
{
	public float targetSeconds;
	public KnightMotion.MovementStyle movementStyle;
}
