using UnityEngine;

/// <summary>
/// This class ensures that for a given single click only 1 input is accepted.  For example, if 2 UIButtons are overlapping under the mouse, only one of them will get the click passed along.  Additionally, this implementation also takes the state of the UI into account.  If we are in the middle of an animated transition, all clicks are locked out.
/// 
/// Implementation is similar to the old Unity widget delivery.  Whichever is closest to the camera is passed the event.  The rest will ignore it.
/// </summary>
public class ClickFocusManager : Singleton<ClickFocusManager> {

	// Minimum amount of time to delay before deciding another object should take the clic
	private static readonly float MINIMUM_CLICK_DELAY = 0.2f;

	private Collider lastClickCollider;
	private float lastClickTime;
	
	private CameraTransitionController transitionController;

	void Awake() {
		// -1 means no click is on record, so the next click is accepted regardless of timing.
		lastClickTime = -1;
	}

	void Start() {
		if(Singleton<CameraTransitionController>.Exists) {
			transitionController = Singleton<CameraTransitionController>.Instance;
		}
	}

	// True if the object is allowed to take the click, false otherwise
	public bool ProposeClick(Collider collider) {
		bool okToClick = false;
		Logger.Assert(collider != null, "NULL Collider passed to Click Focus Manager!");



		// Real time ignores timeScale, so the delay still holds while the game is paused.
		float time = Time.realtimeSinceStartup;
		// Accepted when no click is on record, when 0.2 s or more has passed, or when the click
		// comes from the same collider. For example, with the last click at 10.0 s, another
		// collider is refused at 10.1 s and accepted at 10.2 s.
		if(lastClickTime == -1 || lastClickTime + MINIMUM_CLICK_DELAY <= time || collider == lastClickCollider && collider != null) {
			// Check transition controller
			if(transitionController == null || 
				(transitionController != null && !transitionController.Animating && !transitionController.AtBlack)) {
				okToClick = true;
				lastClickTime = time;
				lastClickCollider = collider;
			}
		}

		return okToClick;
	}

	public void ClearClickFocus() {
		lastClickTime = -1;
	}


}
