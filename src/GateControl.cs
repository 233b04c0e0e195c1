/*
 * A gate switches between open and closed, turning a collision object off or on, playing the
 * matching animation, swapping particle effects and, for non-immediate changes, playing a sound.
 * Awake applies the initial state immediately, and SetOnOff or ToggleOnOff change the state with
 * effects. An optional timer, armed by a non-immediate change, flips the state once. While the
 * gate is closed, Update plays a wobble animation when the player is near. SaveState and
 * RestoreState snapshot and reapply the state, the timer and its expiry flag.
 */
using UnityEngine;

public class GateControl : CheckpointBehavior
{
	public enum State
	{
		Open = 0, Closed = 1
	}

	public State initialState;
	public Animation animator;
	public GameObject collision;
	public string openAnimationName = "open";
	public string closeAnimationName = "close";
	public string wobbleAnimationName;
	public float wobbleDistance;
	public float wobbleHeightTolerance;
	public float toggleTimerTime;
	public ParticleEmitter idleOpenParticles;
	public ParticleEmitter idleClosedParticles;
	public ParticleEmitter onOpenParticles;
	public ParticleEmitter onCloseParticles;
	public ParticleSystem idleClosedSystem;
	private float particleEmissionRate;
	public AudioSet openSoundSet;
	public AudioSet closeSoundSet;
	private State currentState;
	private GameObject player;
	private float toggleTimer;
	private bool timerExpired;
	private State checkpointState;
	private float checkpointToggleTimer;
	private bool checkpointTimerExpired;

	private void Awake()
	{
		// -1 means no countdown is running, because Update only counts down positive values.
		toggleTimer = -1;
		if (idleClosedSystem) {
			// Keeps the configured rate so SetClosed can restore it after SetOpen sets it to zero.
			particleEmissionRate = idleClosedSystem.emissionRate;
		}
		if (wobbleDistance > 0) {
			// The player is looked up only when wobbling is enabled; otherwise it stays null,
			// which turns off the wobble check in Update.
			player = GameObject.FindWithTag("Player");
		}
		if (initialState == State.Open) {
			SetOpen(true);
		} else {
			SetClosed(true);
		}
	}

	void SetOpen(bool immediate)
	{
		currentState = State.Open;
		if (collision) {
			collision.SetActive(false);
		}
		animator.Play(openAnimationName);
		if (onOpenParticles) {
			onOpenParticles.emit = true;
		}
		if (idleOpenParticles) {
			idleOpenParticles.emit = true;
		}
		if (idleClosedParticles) {
			idleClosedParticles.emit = false;
		}
		if (idleClosedSystem) {
			idleClosedSystem.emissionRate = 0;
		}
		if (!immediate) {
			openSoundSet.Play(transform);
		}
		if (immediate) {
			// Jumping to the clip's end shows the final pose at once, as used at startup and on
			// checkpoint restore.
			animator[openAnimationName].normalizedTime = 1;
		} else if (toggleTimerTime > 0 && !timerExpired) {
			toggleTimer = toggleTimerTime;
		}
	}

	void SetClosed(bool immediate)
	{
		currentState = State.Closed;
		if (collision) {
			collision.SetActive(true);
		}
		animator.Play(closeAnimationName);
		if (onCloseParticles) {
			onCloseParticles.emit = true;
		}
		if (idleOpenParticles) {
			idleOpenParticles.emit = false;
		}
		if (idleClosedParticles) {
			idleClosedParticles.emit = true;
		}
		if (idleClosedSystem) {
			idleClosedSystem.emissionRate = particleEmissionRate;
		}
		if (!immediate) {
			closeSoundSet.Play(transform);
		}
		if (immediate) {
			animator[closeAnimationName].normalizedTime = 1;
		} else if (toggleTimerTime > 0 && !timerExpired) {
			toggleTimer = toggleTimerTime;
		}
	}

	// Set on/off states
	void SetOnOff(bool on)
	{
		if (on && currentState == State.Closed) {
			SetOpen(false);
		} else if (!on && currentState == State.Open) {
			SetClosed(false);
		}
	}

	// Toggle on/off states
	void ToggleOnOff()
	{
		// Passes true when closed (open it) and false when open (close it).
		SetOnOff(currentState == State.Closed);
	}

	private void Update()
	{
		// Expired toggle time
		if (!timerExpired && toggleTimer > 0) {
			toggleTimer -= Time.deltaTime;
			if (toggleTimer <= 0) {
				timerExpired = true;
				ToggleOnOff();
			}
		}
		if (wobbleAnimationName != null && wobbleDistance > 0 && player != null && currentState == State.Closed) {
			// Wobble check
			bool playerNearby = Mathf.Abs(transform.position.x - player.transform.position.x) < wobbleDistance && Mathf.Abs(transform.position.y - player.transform.position.y) < wobbleHeightTolerance;
			if (animator.IsPlaying(closeAnimationName) && !animator.IsPlaying(wobbleAnimationName) && !animator.IsPlaying(openAnimationName)) {
				if (playerNearby) {
					animator.Play(wobbleAnimationName);
				}
			} else if (!animator.IsPlaying(wobbleAnimationName) || animator[wobbleAnimationName].normalizedTime >= 1) {
				animator.Play(closeAnimationName);
				animator[closeAnimationName].normalizedTime = 1;
			}
		}
	}

	public override void SaveState()
	{
		checkpointState = currentState;
		// The remaining countdown is kept so a restore resumes it.
		checkpointToggleTimer = toggleTimer;
		checkpointTimerExpired = timerExpired;
	}

	public override void RestoreState()
	{
		currentState = checkpointState;
		toggleTimer = checkpointToggleTimer;
		timerExpired = checkpointTimerExpired;
		// SetOpen and SetClosed with immediate set leave the restored timer untouched and play no
		// sound.
		animator.Stop();
		if (currentState == State.Open) {
			SetOpen(true);
		} else {
			SetClosed(true);
		}
	}
}
