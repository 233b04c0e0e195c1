using UnityEngine;

/// <summary>
/// The screen fade between scenes. ToBlack and FromBlack fade over fadeTime seconds of real time
/// (they run while Time.timeScale is 0); Animating is true until the fade is done, and AtBlack
/// while the screen is fully black. The Snap calls change the screen at once.
/// </summary>
public class CameraTransitionController : Singleton<CameraTransitionController> {
	public float fadeTime = 0.5f;
	// Optional black cover whose colour alpha follows the fade.
	public Renderer fadeCover;

	private float alpha = 1f;
	private float fadeFrom;
	private float fadeTo;
	private float fadeStart;
	private bool animating;

	public bool Animating {
		get { return animating; }
	}

	public bool AtBlack {
		get { return alpha >= 1f; }
	}

	void Awake() {
		DontDestroyOnLoad(gameObject);
	}

	public void SnapToBlack() {
		animating = false;
		SetAlpha(1f);
	}

	public void SnapFromBlack() {
		animating = false;
		SetAlpha(0f);
	}

	public void ToBlack() {
		StartFade(1f);
	}

	public void FromBlack() {
		StartFade(0f);
	}

	private void StartFade(float target) {
		fadeFrom = alpha;
		fadeTo = target;
		fadeStart = Time.realtimeSinceStartup;
		animating = true;
	}

	void Update() {
		if (!animating) {
			return;
		}
		float amount = fadeTime > 0f ? (Time.realtimeSinceStartup - fadeStart) / fadeTime : 1f;
		if (amount >= 1f) {
			SetAlpha(fadeTo);
			animating = false;
		} else {
			SetAlpha(Mathf.Lerp(fadeFrom, fadeTo, amount));
		}
	}

	private void SetAlpha(float value) {
		alpha = value;
		if (fadeCover) {
			Color color = fadeCover.material.color;
			color.a = alpha;
			fadeCover.material.color = color;
			fadeCover.enabled = alpha > 0f;
		}
	}
}
