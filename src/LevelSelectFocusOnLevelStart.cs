/*
 * Focus target for one level-start choice. Focus updates the manager's selection and is refused
 * while the selection is locked. A click forwards to the accept object's dialog button, if it has
 * one.
 */
using UnityEngine;

public class LevelSelectFocusOnLevelStart : Focusable {
	
	public UILevelStartSelectionManager manager;
	public UILevelStartSelection selection;
	public GameObject accept;
	
	public override void Focus(Focusable.Direction fromDirection)
	{
		base.Focus (fromDirection);
		manager.UpdateSelected(selection);
	}
	
	public override bool CanAcceptFocus()
	{
		bool canAccept = false;
		
		if(selection.Unlocked) {
			canAccept = true;
		}
		
		return canAccept;
	}
	
	public override void Clicked ()
	{
		UIDialogBoxButton boxButton = accept.GetComponent<UIDialogBoxButton>();
		if(boxButton) {
			boxButton.OnClick();
		}
	}
}
