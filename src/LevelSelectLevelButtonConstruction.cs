/*
 * Active only in the Locked state; every other state deactivates the whole object.
 */
using UnityEngine;

public class LevelSelectLevelButtonConstruction : LevelSelectLevelButton {
	
	protected override void SetButtonState(ButtonState state)
	{
		currentState = state;
		if(state == ButtonState.Locked) {
			gameObject.SetActive(true);
		} else {
			gameObject.SetActive(false);
		}
	}
}
