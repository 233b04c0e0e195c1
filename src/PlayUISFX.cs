/*
 * Plays the confirm or cancel UI sound on click once ClickFocusManager accepts the click for this
 * collider; a rejected click plays nothing.
 */
using UnityEngine;

public class PlayUISFX : MonoBehaviour {
	public SFXType type;
	private void OnClick() {
		if (!Singleton<ClickFocusManager>.Instance.ProposeClick(gameObject.collider)) {
			return;
		}
		switch (type) {
		case SFXType.cancel:
			Singleton<UISoundPlayer>.Instance.PlayCancel();
			break;
		case SFXType.confirm:
			Singleton<UISoundPlayer>.Instance.PlayConfirm();
			break;
		}
	}
	public enum SFXType {
		confirm,
		cancel
	}
}
