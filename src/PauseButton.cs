/*
 * Pauses the game on click, unless ClickFocusManager rejects the click for this collider.
 */
using UnityEngine;

public class PauseButton : MonoBehaviour {
	private void OnClick() {
		if (!Singleton<ClickFocusManager>.Instance.ProposeClick(gameObject.collider)) {
			return;
		}
		Singleton<GameFlowController>.Instance.Pause();
	}
}
