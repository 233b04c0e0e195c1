public class ProjectileShooter : CheckpointBehavior {
	public UnityEngine.GameObject projectile;
	public UnityEngine.Transform spawnPoint;
	public UnityEngine.Animation animation;
	public UnityEngine.GameObject objectToHide;
	public UnityEngine.GameObject target;
	public float timeBeforeHidingObject;
	public float timeBeforeHidingTarget;
	public AudioSet launchSFX;
	private bool triggered;
	private bool checkpointTriggered;
	private float timer;
	private float targetHideTimer;
	public ProjectileShooter() {}
	/// <summary>
	/// Hides each object once its own delay after firing has passed; each is checked separately.
	/// </summary>
	private void Update() {
		if (triggered) {
			if (timer < UnityEngine.Time.time && objectToHide) {
				objectToHide.SetActive(false);
			}
			if (targetHideTimer < UnityEngine.Time.time && target) {
				target.SetActive(false);
			}
		}
	}
	/// <summary>
	/// Each call fires another projectile and resets both hide timers.
	/// </summary>
	public void ToggleOnOff() {
		UnityEngine.Transform origin;
		if (spawnPoint == null) {
			origin = transform;
		} else {
			origin = spawnPoint;
		}
		if (animation) {
			animation.Play();
		}
		UnityEngine.Object.Instantiate(projectile, origin.position, UnityEngine.Quaternion.identity);
		triggered = true;
		if (objectToHide) {
			timer = UnityEngine.Time.time + timeBeforeHidingObject;
		}
		if (target) {
			targetHideTimer = UnityEngine.Time.time + timeBeforeHidingTarget;
		}
		launchSFX.Play();
	}
	/// <summary>
	/// The checkpoint stores only whether the shooter has fired.
	/// </summary>
	public override void SaveState() {
		checkpointTriggered = triggered;
	}
	/// <summary>
	/// If the shooter had not fired at the checkpoint, the hidden objects and the animation are
	/// brought back.
	/// </summary>
	public override void RestoreState() {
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
