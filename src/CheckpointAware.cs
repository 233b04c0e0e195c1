/*
 * Snapshots a GameObject hierarchy so it can be rewound. On Awake, a component with no
 * CheckpointAware ancestor registers with CheckpointRegistry, and a nested one removes itself.
 * SetCheckpoint records the active flag and the local transform of every descendant, then asks
 * each CheckpointBehavior below to SaveState. RestoreCheckpoint puts the transforms back, calls
 * RestoreState and reapplies the active flag. Without an earlier SetCheckpoint, a restore has no
 * transform records and deactivates the object, since isActive starts false.
 */
using UnityEngine;
using System.Collections.Generic;

public class CheckpointAware : SelriRixBehavior {

	public bool deactivateOnStart = false;

	private bool isActive = false;

	private HashSet<TransformRecord> transforms = new HashSet<TransformRecord>();

	void Awake() {
		Transform p = transform.parent;
		CheckpointAware pAware = null;
		// Walks up the ancestors and stops at the first one carrying a CheckpointAware, because
		// any aware ancestor is enough to make this one redundant.
		while(p != null && pAware == null) {
			pAware = p.gameObject.GetComponent<CheckpointAware>();
			p = p.parent;
		}

		// Deactivation runs before the duplicate check, so a nested component with this flag still
		// hides its object before removing itself.
		if(deactivateOnStart) {
			gameObject.SetActive(false);
		}
		if(pAware != null) {
			Logger.Log("Removing CheckPointAware from " + gameObject.name + ", already in parent " + pAware.gameObject.name);
			Destroy(this);
		}
		else {
			Singleton<CheckpointRegistry>.Instance.RegisterObject(this);
		}
	}

	public void SetCheckpoint() {
		isActive = gameObject.activeSelf;
		transforms.Clear();

		// Passing true includes inactive children, so hidden parts are captured too; the root's
		// own Transform is in the result as well.
		Transform[] trans = gameObject.GetComponentsInChildren<Transform>(true);

		for(int i=0; i<trans.Length; i++) {
			transforms.Add(new TransformRecord(trans[i]));
		}

		CheckpointBehavior[] behaviors = gameObject.GetComponentsInChildren<CheckpointBehavior>(true);
		for(int i=0; i<behaviors.Length; i++) {
			behaviors[i].SaveState();
		}
	}


	public void RestoreCheckpoint() {
		foreach(TransformRecord record in transforms) {
			if(record != null) {
				record.Reset();
			}
		}

		//Restore checkpoint behavoirs
		CheckpointBehavior[] behaviors = gameObject.GetComponentsInChildren<CheckpointBehavior>(true);
		for(int i=0; i<behaviors.Length; i++) {
			behaviors[i].RestoreState();
		}

		// The active flag is applied last, after transforms and behavior state are back in place.
		gameObject.SetActive(isActive);

	}

	// Record to store local data about the transform so we can put it back where it needs to be for checkpoint restart
	class TransformRecord {
		private Vector3 position;
		private Quaternion rotation;
		private Vector3 scale;
		private Transform sourceTransform;
		private string name;

		public TransformRecord(Transform source) {
			position = source.localPosition;
			rotation = source.localRotation;
			scale = source.localScale;
			sourceTransform = source;
			name = source.gameObject.name;
		}

		public void Reset() {
			// Fires when a child recorded at SetCheckpoint has since been destroyed, since the
			// record still holds its Transform.
			Logger.Assert(sourceTransform != null, name + " is marked as checkpoint aware but has been destroyed!");
			sourceTransform.localPosition = position;
			sourceTransform.localRotation = rotation;
			sourceTransform.localScale = scale;
		}
	}
}
