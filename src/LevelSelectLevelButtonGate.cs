using UnityEngine;

public class LevelSelectLevelButtonGate : LevelSelectLevelButton {
	
	public GameObject hideOnAnimate;		// want to show things on Unlock
	public LevelSelectButtonUnlockAnimation animateOpen;
	
	protected override void SetButtonState(ButtonState state)
	{
		// The previous state decides whether an unlock is animated or the gate just disappears.
		previousState = currentState;
		currentState = state;
		if(state == ButtonState.Locked) {
			// if this world is unlocked, then let's turn on
			gameObject.SetActive(true);
		} else if(state == ButtonState.Hidden) {
			gameObject.SetActive(false);
		} else if(state == ButtonState.Open) {
			// if this world WAS locked, and is NOW unlocked
			// Animate towards opening the gates
			if(previousState != ButtonState.Locked) {
				// if it wasn't locked here, then we are just visiting world for the first time
				gameObject.SetActive(false);	
			} else {
				if(animateOpen) {
					// Assumes hideOnAnimate is set whenever animateOpen is.
					hideOnAnimate.SetActive(false);
					animateOpen.StartAnimation(levelName);
				}
			}
		}
	}
}
