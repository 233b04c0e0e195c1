/*
 * Plays its AudioSet on Start unless playOnAwake is cleared, and again on toggle or switch-on
 * calls.
 */
using UnityEngine;

public class PlaySound : MonoBehaviour {
	public AudioSet clipSet;
	public bool playAs3D;
	public bool playOnAwake = true;
	private void Start() {
		if (playOnAwake) {
			PlayClip();
		}
	}
	public void PlayClip() {
		// The transform is passed only for 3D playback; otherwise null is passed.
		clipSet.Play(playAs3D ? transform : null);
	}
	private void ToggleOnOff() {
		PlayClip();
	}
	/// <summary>
	/// Only switching on plays a clip; switching off stops nothing.
	/// </summary>
	private void SetOnOff(bool onOff) {
		if (onOff) {
			PlayClip();
		}
	}
}
