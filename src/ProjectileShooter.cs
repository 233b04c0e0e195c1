/*
 * Each ToggleOnOff fires one projectile from spawnPoint, or from this transform when none is set.
 * It also plays the animation and launch sound and sets deadlines for hiding objectToHide and
 * target. Update hides them once their deadlines pass. SaveState and RestoreState carry the
 * triggered flag across checkpoints; restoring to an unfired state shows both objects again and
 * rewinds the animation.
 */
using UnityEngine;

public class ProjectileShooter : CheckpointBehavior {
	public GameObject projectile;
	public Transform spawnPoint;
	public Animation animation;
	public GameObject objectToHide;
	public GameObject target;
	public float timeBeforeHidingObject;
	public float timeBeforeHidingTarget;
	public AudioSet launchSFX;
	private bool triggered;
	private bool checkpointTriggered;
	private float timer;
	private float targetHideTimer;
	private void Update() {
		if (triggered) {
			// Deadlines are checked every frame while triggered, so SetActive(false) repeats each
			// frame after a deadline passes.
			if (timer < Time.time && objectToHide) {
				objectToHide.SetActive(false);
			}
			if (targetHideTimer < Time.time && target) {
				target.SetActive(false);
			}
		}
	}
	public void ToggleOnOff() {
		Transform origin;
		if (spawnPoint == null) {
			origin = transform;
		} else {
			origin = spawnPoint;
		}
		if (animation) {
			animation.Play();
		}
		Object.Instantiate(projectile, origin.position, Quaternion.identity);
		triggered = true;
		if (objectToHide) {
			timer = Time.time + timeBeforeHidingObject;
		}
		if (target) {
			targetHideTimer = Time.time + timeBeforeHidingTarget;
		}
		launchSFX.Play();
	}
	public override void SaveState() {
		checkpointTriggered = triggered;
	}
	public override void RestoreState() {
		// Restoring to a fired state leaves the objects alone, and Update hides them again once
		// their old deadlines have passed.
		triggered = checkpointTriggered;
		if (objectToHide && !triggered) {
			objectToHide.SetActive(true);
		}
		if (animation && !triggered) {
			animation.Rewind();
		}
		if (target && !triggered) {
			target.SetActive(true);
		}
	}
}
