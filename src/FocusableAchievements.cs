/*
 * Scrolls a ScrollingPanel when focus arrives from above or below, and forwards Clicked as an
 * OnClick message to acceptButton.
 */
using UnityEngine;

public class FocusableAchievements : Focusable {
	public ScrollingPanel scrollingPanel;
	public GameObject acceptButton;
	public float scrollAmount = 360;
	
	public override void Focus ( Focusable.Direction fromDirection) {
		Logger.Log ("focus " + fromDirection);
		base.Focus (fromDirection);
		// Up arrives when the user pressed Down on the element above (see Focusable.Update), and
		// it scrolls by +scrollAmount.
		if (fromDirection == Focusable.Direction.Up) {
			Logger.Log ("scroll up");
			scrollingPanel.Scroll (0, scrollAmount);
			scrollingPanel.SnapToBounds(true);
		}
		if (fromDirection == Focusable.Direction.Down) {
			Logger.Log ("scroll down");
			scrollingPanel.Scroll (0, -scrollAmount);
			// After scrolling down, snapping is skipped when the selected child is the panel's
			// last child.
			if (scrollingPanel.SelectedChild != scrollingPanel.MaxChild) {
				scrollingPanel.SnapToBounds(true);
			}
		}
	}
	
	public override void Clicked () {
		acceptButton.SendMessage("OnClick", null, SendMessageOptions.DontRequireReceiver);
	}
}
