/*
 * Runs a legacy emitter, a ParticleSystem or both only while the main camera is within
 * activationRadius of this object. A FallingRockControl can also block starting them. Start
 * switches both off, and Update checks the distance every frame. The playing flag makes Play and
 * Stop run only on a change of state, not every frame.
 */
using UnityEngine;

public class ParticleVisibilityManager : MonoBehaviour {
	public ParticleEmitter emitter;
	public ParticleSystem system;
	private GameObject gameCamera;
	private bool playing;
	public float activationRadius = 15f;
	public FallingRockControl fallingRockControl;
	public bool debugLogs;
	private void Start() {
		if (emitter != null) {
			emitter.emit = false;
		}
		if (system != null) {
			system.Stop();
		}
		gameCamera = GameObject.FindWithTag("MainCamera");
		playing = false;
	}
	private void Update() {
		if (emitter != null || system != null) {
			Vector3 offset = gameCamera.transform.position - transform.position;
			// Depth is dropped, so only the X and Y distance counts.
			offset.z = 0f;
			// Squared values avoid a square root: a radius of 15 means an offset with sqrMagnitude
			// under 225 is in range.
			if (offset.sqrMagnitude < activationRadius * activationRadius) {
				if (fallingRockControl == null || fallingRockControl.GetShouldShowParticles()) {
					if (emitter != null) {
						emitter.emit = true;
					}
					if (system != null && !playing) {
						playing = true;
						system.Play();
						if (debugLogs) {
							Logger.Log(gameObject.name + " particle started!");
						}
					}
				}
			} else {
				if (emitter != null) {
					emitter.emit = false;
				}
				if (system != null && playing) {
					system.Stop();
					playing = false;
					if (debugLogs) {
						Logger.Log(gameObject.name + " particle stopped!");
					}
				}
			}
		}
	}
}
