public class PlayUISFX : UnityEngine.MonoBehaviour {
	public PlayUISFX.SFXType type;
	public PlayUISFX() {}
	/// <summary>
	/// The sound plays only if the click manager accepts this click.
	/// </summary>
	private void OnClick() {
		if (!Singleton<ClickFocusManager>.Instance.ProposeClick(gameObject.collider)) {
			return;
		}
		switch (type) {
		case PlayUISFX.SFXType.cancel:
			Singleton<UISoundPlayer>.Instance.PlayCancel();
			break;
		case PlayUISFX.SFXType.confirm:
			Singleton<UISoundPlayer>.Instance.PlayConfirm();
			break;
		}
	}
	public enum SFXType {
		confirm,
		cancel
	}
}
