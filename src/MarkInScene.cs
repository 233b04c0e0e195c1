/*
 * Holds only a colour and a size, with no behaviour of its own.
 */
using UnityEngine;

public class MarkInScene : MonoBehaviour {
	public Color color = Color.red;
	public float size = 1.0f;
}
