/*
 * On Focus and Defocus, sets focusSprite to the focused or unfocused sprite name, skipping this
 * when no sprite is assigned. Clicked is relayed as an OnClick message to this object's own
 * components.
 */
using UnityEngine;

public class FocusableSprite : Focusable {
	public UISprite focusSprite;
	public string focusedSpriteName = "buttonGreen";
	public string unfocusedSpriteName = "buttonBrown";
	
	public override void Focus( Focusable.Direction fromDirection ) {
		base.Focus (fromDirection);
		if (focusSprite) {
			focusSprite.spriteName = focusedSpriteName;
		}
	}
	
	public override void Defocus( Focusable.Direction toDirection ) {
		base.Defocus (toDirection);
		if (focusSprite) {
			focusSprite.spriteName = unfocusedSpriteName;
		}
	}
	
	public override void Clicked () {
		SendMessage("OnClick", null, SendMessageOptions.DontRequireReceiver);
	}

}
