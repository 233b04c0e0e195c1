/*
 * Moves scrollBar.value by scrollAmount when focus arrives from above or below, and forwards
 * Clicked as OnClick to acceptButton.
 */
using UnityEngine;

public class FocusableScrollBar : Focusable {
	public UIScrollBar scrollBar;
	public GameObject acceptButton;
	public float scrollAmount = 0.1f;
	
	public override void Focus ( Focusable.Direction fromDirection) {
		Logger.Log ("focus " + fromDirection);
		base.Focus (fromDirection);
		if (fromDirection == Focusable.Direction.Up) {
			Logger.Log ("scroll up");
			// Up arrives when the user pressed Down on the element above, and it raises the value;
			// with the default 0.1, one step adds 0.1.
			scrollBar.value += scrollAmount;
		}
		if (fromDirection == Focusable.Direction.Down) {
			Logger.Log ("scroll down");
			scrollBar.value -= scrollAmount;
		}
	}
	
	public override void Clicked () {
		acceptButton.SendMessage("OnClick", null, SendMessageOptions.DontRequireReceiver);
	}
}
