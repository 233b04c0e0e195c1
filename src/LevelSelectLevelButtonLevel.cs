/*
 * Regular level button. Each state change first hides every state part, then re-enables the parts
 * for the new state and reapplies the stored selection. In Knightmare mode, the open animation
 * plays when returning to a visible state from Locked, or from Hidden after the first change.
 * AllQuestsDone plays the completion animation once per level.
 */
using UnityEngine;

public class LevelSelectLevelButtonLevel : LevelSelectLevelButton {
	
	public LevelSelectButtonUnlockAnimation animateOpen;
	public LevelSelectButtonUnlockAnimation completeAnimation;
	
	/// <summary>
	/// Cleared after the first SetButtonState, so the initial change from the Hidden state set in
	/// Awake does not count as a Knightmare return.
	/// </summary>
	private bool firstBoot = true;
	
	public override void AllQuestsDone()
	{
		Logger.Log("all quests done for "+levelName);
		// The event flag is set before animating, so later calls for the same level skip the
		// animation.
		if(!Singleton<InventoryManager>.Instance.GetEventString(levelName+"_questsComplete")) {
			Singleton<InventoryManager>.Instance.SetEventString(levelName+"_questsComplete", true);
			if(completeAnimation) {
				completeAnimation.StartAnimation(levelName);
			}
		}
	}
	
	protected override void SetButtonState(ButtonState state)
	{
		// turn off all state artifacts just to be fair
		questParent.SetActive(false);
		lockIcon.SetActive(false);
		background.color = Color.white;
		background.gameObject.SetActive(false);
		completedCheck.SetActive(false);
		grade.gameObject.SetActive(false);
		if(selectedObject) {
			selectedObject.SetActive(false);
		}
		dot.SetActive(false);
		
		
		previousState = currentState;
		currentState = state;
		
		if(state == ButtonState.Open ||
		   state == ButtonState.HasGrade || 
		   state == ButtonState.Completed) {
			// Example: Locked to Open in Knightmare plays animateOpen, while Hidden to Open on the
			// very first call does not.
			if(myParams.IsKnightmare) {			
				if(previousState == ButtonState.Locked ||
					(!firstBoot && previousState == ButtonState.Hidden)) {
					// animation for knightmare coming back
					if(animateOpen) {
						animateOpen.StartAnimation(levelName);
					}
				}
			}
			
			// default case for level select regular mode
			myCollider.enabled = true;
			background.gameObject.SetActive(true);
			questParent.SetActive(true);
			if(state == ButtonState.Completed) {
				completedCheck.SetActive(true);
			} else {
				completedCheck.SetActive(false);
			}
			
			if(state == ButtonState.HasGrade || state == ButtonState.Completed) {
				grade.gameObject.SetActive(true);
			}
			
			title.enabled = true;
		} else if(state == ButtonState.Locked) {
			myCollider.enabled = true;
			background.gameObject.SetActive(true);
			lockIcon.SetActive(true);
			background.color = lockTintColor;
			title.enabled = true;
		} else if(state == ButtonState.Hidden) {
			myCollider.enabled = false;
			dot.SetActive(true);
			title.enabled = false;
		}
		
		firstBoot = false;
		
		// Reapplies the stored selection, because the reset above turned off selectedObject and
		// the grade.
		SetSelected(currentlySelected);
	}
}
