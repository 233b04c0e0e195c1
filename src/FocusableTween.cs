/*
 * On Focus, enables the tween and replays it from the beginning. On Defocus, resets and plays it,
 * then disables it. Clicked is relayed as OnClick to this object's components.
 */
using UnityEngine;

public class FocusableTween : Focusable {
	public UITweener tween;
	
	public override void Focus( Focusable.Direction fromDirection ) {
		base.Focus (fromDirection);
		if (tween) {
			tween.enabled = true;
			tween.ResetToBeginning();
			tween.Play();
		}
	}
	
	public override void Defocus( Focusable.Direction toDirection ) {
		base.Defocus (toDirection);
		if (tween) {
			tween.ResetToBeginning();
			tween.Play();
			// Disabling the tween right after Play stops it from updating further while unfocused.
			tween.enabled = false;
		}
	}
	
	public override void Clicked () {
		SendMessage("OnClick", null, SendMessageOptions.DontRequireReceiver);
	}
}
