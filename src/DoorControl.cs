/*
 * Lets the mouse drag the object inside a box that runs from its start position to the start
 * position plus maxOffset, with gravity off while it is held. TouchDown starts a drag by recording
 * the pointer position. Update then moves the object by each frame's pointer delta times
 * dragSpeed. When the button is released, Update turns gravity back on and ends the drag.
 */
using UnityEngine;

public class DoorControl : MonoBehaviour
{
	public float dragSpeed = 1.0F;
	public Vector2 maxOffset;
	
	private bool touched;
	
	private Vector2 lastTouchPosition;
	private Vector3 initialPosition;
	private Vector3 maxPosition;
			
	private void Start() 
	{
		touched = false;
		initialPosition = transform.position;
		maxPosition = initialPosition;
		maxPosition.x += maxOffset.x;
		maxPosition.y += maxOffset.y;
	}
	
	private void Update () 
	{
		if (touched) 
		{
			if (Input.GetMouseButton(0)) 
			{
				// Cast to Vector2 because screen position is on z-plane.
				Vector2 curPosition = Input.mousePosition;
				Vector2 delta = lastTouchPosition - curPosition;			
					
				Vector3 offsetPosition = new Vector3(-delta.x, -delta.y, 0) * dragSpeed; 
				
				Vector3 newPos = transform.position + offsetPosition;
				
				// The start position is the lower bound of each clamp, so the box only reaches out
				// in the positive direction of maxOffset.
				newPos.x = Mathf.Clamp(newPos.x, initialPosition.x, maxPosition.x);
				newPos.y = Mathf.Clamp(newPos.y, initialPosition.y, maxPosition.y);
				transform.position = newPos;
				
				lastTouchPosition = curPosition;
			} 
			else 
			{
				rigidbody.useGravity = true;
				touched = false;
			}
		}
	}

	private void TouchDown() 
	{
		rigidbody.useGravity = false;
		lastTouchPosition = Input.mousePosition;
		touched = true;
	}
}
