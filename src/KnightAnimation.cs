using UnityEngine;

/// <summary>
/// The knight's animation player. SetIdle switches it to the standing pose, for the armory preview.
/// </summary>
public class KnightAnimation : MonoBehaviour {
	public Animation animator;
	public AnimationClip idleAnimation;

	public void SetIdle() {
		if (animator == null) {
			animator = GetComponentInChildren<Animation>();
		}
		if (animator == null) {
			return;
		}
		if (idleAnimation != null) {
			animator.AddClip(idleAnimation, "idle");
		}
		animator.Play("idle");
	}
}
