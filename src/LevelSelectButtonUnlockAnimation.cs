/*
 * Plays a level button's unlock effect once camera transitions settle. StartAnimation only arms a
 * request. Update then waits until the transition controller is neither animating nor at black.
 * Next, AnimateNow selects the level, enables the scale tween, spawns the burst under this object
 * and plays sounds. Once animationTime of real time has passed, the object is optionally
 * deactivated and the request ends.
 */
using UnityEngine;

public class LevelSelectButtonUnlockAnimation : MonoBehaviour {
	
	public TweenScale tweenScale;
	public GameObject explodeFX;
	public AudioSet soundFX;
	public AudioSet extraSFX;
	public float animationTime;
	public bool turnOffAtEnd;
	public bool playExtraSFX = false;
	
	private bool isAnimating;
	private float failSafeTimer;
	private bool hasStarted;
	private string levelName;
	
	void Update () {
		
		
		if(isAnimating && !Singleton<CameraTransitionController>.Instance.Animating && !Singleton<CameraTransitionController>.Instance.AtBlack) {
			if(!hasStarted) {
				AnimateNow();
			} else {
				// Real time is used, so the deadline still passes when timeScale is zero.
				if(failSafeTimer < Time.realtimeSinceStartup) {
					// if safety timer expired, just jam things out
					if(turnOffAtEnd) {
						gameObject.SetActive(false);
					}
					isAnimating = false;
				}
			}
		}
	}
	
	public void StartAnimation(string theName) {
		levelName = theName;
		isAnimating = true;
		hasStarted = false;
	}
	
	private void AnimateNow() {
		Singleton<LevelSelectManager>.Instance.CurrentWorld.SelectLevel(levelName);
		failSafeTimer = Time.realtimeSinceStartup + animationTime;
		if(tweenScale) {
			tweenScale.enabled = true;
		}
		GameObject fx = NGUITools.AddChild(Singleton<UIManager>.Instance.GetRoot(), explodeFX);
		fx.transform.parent = transform;
		fx.transform.localPosition = new Vector3(0,0,0);
		soundFX.Play();
		if(playExtraSFX) {
			extraSFX.Play();
		}
		hasStarted = true;
	}
}
