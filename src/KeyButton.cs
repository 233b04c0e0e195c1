/*
 * Turns press and release callbacks into per-frame input events. The first frame down sends
 * Triggered, later held frames send Pressed, and the first frame after release sends
 * ReleaseTriggered.
 */
using UnityEngine;

public class KeyButton : MonoBehaviour
{
	public Constants.ActionKeyMap action;
	bool down;
	bool changedThisFrame;
	
	void OnPress(bool buttonDown)
	{
		if(buttonDown)
		{
			// Repeated press callbacks while already held do not fire Triggered again.
			if(!down)
			{
				changedThisFrame = true;
			}
			down = true;
		}
		else
		{
			down = false;
			changedThisFrame = true;
		}
	}
	
	void Update()
	{
		if(down)
		{
			if(changedThisFrame)
			{
				InputManager.Instance.KeyEvent(Constants.ActionToKey(action), InputManager.KeyEventType.Triggered);
			}
			else
			{
				InputManager.Instance.KeyEvent(Constants.ActionToKey(action), InputManager.KeyEventType.Pressed);
			}
		}
		else if(changedThisFrame)
		{
			InputManager.Instance.KeyEvent(Constants.ActionToKey(action), InputManager.KeyEventType.ReleaseTriggered);
		}
		// Clearing here makes each edge event last exactly one Update.
		changedThisFrame = false;
	}
}
