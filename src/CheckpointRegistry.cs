using UnityEngine;
using System.Collections.Generic;


/// <summary>
/// Registered objects are only deactivated when destroyed. This lets a restore bring back
/// everything lost since the last checkpoint.
/// </summary>
public class CheckpointRegistry : Singleton<CheckpointRegistry> {

	HashSet<GameObject> objectRegistry = new HashSet<GameObject>();
	HashSet<GameObject> destroyedObjects = new HashSet<GameObject>();
	Dictionary<GameObject, CheckpointAware> checkpointObjects = new Dictionary<GameObject, CheckpointAware>();
	
	bool checkpointSet;
	int numberOfCheckpoints = 0;
	bool respawnedAtCheckpoint = false;

	public bool CheckpointSet {get { return checkpointSet; }}
	public bool CheckpointUsed { get { return respawnedAtCheckpoint; } }
	public int NumberofCheckpointsActivated {get { return numberOfCheckpoints; }}

	// CheckpointAware objects call this on start to let the registry know about them
	public void RegisterObject(CheckpointAware check) {
		// Children are registered too, so destroying any part of a checkpoint-aware subtree can be
		// undone. Registering the same object twice does nothing.
		if(!objectRegistry.Contains(check.gameObject)) {
			GameObject obj = check.gameObject;
			objectRegistry.Add(obj);
			checkpointObjects[obj] = check;

			//Add children
			GameObjectUtil.IterateChildren(obj, delegate(GameObject child) {
				objectRegistry.Add(child);
			}, true);
		}
	}

	// raw objects represent things that are destroyed to activate the checkpoint
	// like enemies and coins
	public void RegisterRawObject(GameObject obj) {
		if(!objectRegistry.Contains(obj)) {
			objectRegistry.Add(obj);
		}

	}

	/// <summary>
	/// Registered objects are hidden so a restore can re-enable them. Unregistered ones are
	/// destroyed for good.
	/// </summary>
	public void DestroyObject(GameObject obj) {
		if(objectRegistry.Contains(obj)) {
			destroyedObjects.Add(obj);

			//Add children
			GameObjectUtil.IterateChildren(obj, delegate(GameObject child) {
				destroyedObjects.Add(child);
			}, true);

			obj.SetActive(false);
		}
		else {
			Destroy(obj);
		}
	}

	public void SetCheckpoint() {
		// Forget about the destroyed objets
		foreach(GameObject go in destroyedObjects) {
			objectRegistry.Remove(go);
			if(checkpointObjects.ContainsKey(go)) {
				checkpointObjects.Remove(go);
			}
		}
		destroyedObjects.Clear();

		// Save state of all the checkpoint objects
		foreach(KeyValuePair<GameObject, CheckpointAware> pair in checkpointObjects) {
			pair.Value.SetCheckpoint();
		}

		checkpointSet = true;
		numberOfCheckpoints++;
		Logger.Log("Checkpoint #" + numberOfCheckpoints + " set!  " + objectRegistry.Count + " objects recorded");
	}

	public void RestoreCheckpoint() {
		Logger.Assert(checkpointSet, "Trying to restore a checkpoint before one has been set!");

		//Re-enable in active objects
		foreach(GameObject go in destroyedObjects) {
			go.SetActive(true);
		}
		destroyedObjects.Clear();

		foreach(KeyValuePair<GameObject, CheckpointAware> pair in checkpointObjects) {
			pair.Value.RestoreCheckpoint();
		}

		// Notify the level of the restore
		Logger.Log("number of checkpoints at restore = " + numberOfCheckpoints);
		// A restore counts as using a checkpoint only when more than one has been set.
		if(numberOfCheckpoints > 1 )
			respawnedAtCheckpoint = true;

		Logger.Log("Checkpoint restored!");

		GameObject level = GameObject.FindWithTag("LevelRoot");
		if(level)
			level.BroadcastMessage("OnCheckpointRestored", null, SendMessageOptions.DontRequireReceiver);
	}

}
