/*
 * On the trigger event selected by activateWhen, optionally after a delay, broadcasts ToggleOnOff,
 * or SetOnOff with true or false, to every target and plays soundFX. With deleteOnUse, the first
 * send disables further signals, and that flag is saved and restored with checkpoints.
 */
using UnityEngine;
using System.Collections;

public class CollisionToggle : CheckpointBehavior {

	public GameObject[] targets;

	public enum ToggleType { turnOn, turnOff, toggle }
	public ToggleType action;

	public enum CollisionType { enter, stay, exit }
	public CollisionType activateWhen = CollisionType.enter;

	public float delay = 0;

	public bool deleteOnUse = false;


	// Audio
	public AudioSet soundFX;

	private bool triggerDisabled = false;
	private bool checkpointDisabled = false;

	private void OnTriggerEnter(Collider hit) {
		if(activateWhen == CollisionType.enter) {
			SendSignal();
		}
	}

	private void OnTriggerStay(Collider hit) {
		if(activateWhen == CollisionType.stay) {
			SendSignal();
		}
	}

	private void OnTriggerExit(Collider hit) {
		if(activateWhen == CollisionType.exit) {
			SendSignal();
		}
	}

	private void SendSignal() {
		if(delay > 0) {
			// Each matching event starts its own coroutine, so several triggers during the delay
			// all fire later; the disabled check happens only when each one wakes.
			StartCoroutine(SendSignalDelayed());
		}
		else {
			DoSendSignal();
		}
	}

	private void DoSendSignal() {
		if(!triggerDisabled) {
			for(int i=0; i<targets.Length; i++) {
				GameObject go = targets[i];
				
				if(action == ToggleType.toggle) {
					go.BroadcastMessage("ToggleOnOff", null, SendMessageOptions.DontRequireReceiver);
				}
				else {
					bool state = action == ToggleType.turnOn;
					go.BroadcastMessage("SetOnOff", state, SendMessageOptions.DontRequireReceiver);
				}
				
			}

			soundFX.Play();
		}

		// Set after sending, so the first signal still goes out; any delayed signals queued
		// earlier are then dropped when they reach the check.
		if(deleteOnUse) {
			triggerDisabled = true;
		}
	}

	private IEnumerator SendSignalDelayed() {
		yield return new WaitForSeconds(delay);
		DoSendSignal();
	}

	public override void SaveState() {
		checkpointDisabled = triggerDisabled;
	}

	public override void RestoreState() {
		triggerDisabled = checkpointDisabled;
	}

}
