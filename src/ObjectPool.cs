using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Keeps ready-made copies of prefabs so they can be handed out and taken back without creating
/// and destroying objects. On Start it hands itself to every CoinPinata in the scene as Pool and
/// FXPool and makes enough copies of their coin and effect prefabs for all of them.
/// Each copy gets "PoolAllocate"(this pool) when made and "PoolReset" each time it is handed out.
/// </summary>
public class ObjectPool : MonoBehaviour {
	private Dictionary<GameObject, Queue<GameObject>> free = new Dictionary<GameObject, Queue<GameObject>>();
	private Dictionary<GameObject, GameObject> prefabOf = new Dictionary<GameObject, GameObject>();

	void Start() {
		Object[] pinatas = FindObjectsOfType(typeof(CoinPinata));
		for (int i = 0; i < pinatas.Length; i++) {
			CoinPinata pinata = (CoinPinata)pinatas[i];
			pinata.Pool = this;
			pinata.FXPool = this;
			Allocate(pinata.Prefab, pinata.MaxCoinsToSpawn);
			Allocate(pinata.PrefabFX, pinata.MaxCoinsToSpawn);
		}
	}

	/// <summary>
	/// Makes count more copies of prefab, kept inactive under the pool.
	/// </summary>
	public void Allocate(GameObject prefab, int count) {
		if (prefab == null) {
			return;
		}
		if (!free.ContainsKey(prefab)) {
			free[prefab] = new Queue<GameObject>();
		}
		for (int i = 0; i < count; i++) {
			GameObject copy = Instantiate(prefab) as GameObject;
			copy.transform.parent = transform;
			copy.BroadcastMessage("PoolAllocate", this, SendMessageOptions.DontRequireReceiver);
			copy.SetActive(false);
			prefabOf[copy] = prefab;
			free[prefab].Enqueue(copy);
		}
	}

	/// <summary>
	/// Hands out a copy of prefab at the position, or null when none is left.
	/// </summary>
	public GameObject PoolInstantiate(GameObject prefab, Vector3 position, Quaternion rotation) {
		Queue<GameObject> queue;
		if (prefab == null || !free.TryGetValue(prefab, out queue) || queue.Count == 0) {
			Logger.Log("Object pool " + gameObject.name + " has no " + (prefab != null ? prefab.name : "null") + " left");
			return null;
		}
		GameObject copy = queue.Dequeue();
		copy.transform.position = position;
		copy.transform.rotation = rotation;
		copy.SetActive(true);
		copy.BroadcastMessage("PoolReset", SendMessageOptions.DontRequireReceiver);
		return copy;
	}

	/// <summary>
	/// Takes a handed-out copy back. An object the pool did not make is destroyed.
	/// </summary>
	public void PoolDestroy(GameObject copy) {
		GameObject prefab;
		if (copy == null) {
			return;
		}
		if (!prefabOf.TryGetValue(copy, out prefab)) {
			Destroy(copy);
			return;
		}
		copy.SetActive(false);
		copy.transform.parent = transform;
		if (!free[prefab].Contains(copy)) {
			free[prefab].Enqueue(copy);
		}
	}
}
