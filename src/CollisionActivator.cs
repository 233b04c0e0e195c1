/*
 * Sends an Activate message on trigger enter, stay or exit, as each flag allows, to either the
 * entering object or a fixed target. With deleteOnUse it fires once and then stays silent; that
 * completed flag is saved and restored with checkpoints.
 */
using UnityEngine;

public class CollisionActivator : CheckpointBehavior {
	
	public bool collisionEnter = true;
	public bool collisionStay = false;
	public bool collisionExit = false;

	public bool sendToHit = false;
	public GameObject sendToTarget;

	public bool deleteOnUse = false;
	private bool completed = false;
	private bool checkpointCompleted = false;

	private void OnTriggerEnter(Collider hit) {
		if(collisionEnter && !completed) {
			// When sendToHit is false, sendToTarget must be assigned, because SendActivate calls
			// SendMessage on it directly.
			SendActivate(sendToHit ? hit.gameObject : sendToTarget);
		}
	}

	private void OnTriggerStay(Collider hit) {
		if(collisionStay && !completed) {
			SendActivate(sendToHit ? hit.gameObject : sendToTarget);
		}
	}

	private void OnTriggerExit(Collider hit) {
		if(collisionExit && !completed) {
			SendActivate(sendToHit ? hit.gameObject : sendToTarget);
		}
	}

	private void SendActivate(GameObject target) {
		target.SendMessage("Activate", null, SendMessageOptions.DontRequireReceiver);
		if(deleteOnUse) {
			completed = true;
		}
	}

	public override void SaveState() {
		checkpointCompleted = completed;
	}

	public override void RestoreState() {
		completed = checkpointCompleted;
	}

}
