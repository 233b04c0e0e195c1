using System;
using UnityEngine;

/// <summary>The level's hazards, pickups and moving parts, built as the scene or a prefab holds them.</summary>
static partial class LevelScene {
	static GameObject prefabShelf;

	/// <summary>
	/// A prefab: an object held outside the running level (under an inactive holder), so it runs
	/// nothing itself while its Instantiate copies are live objects of the level.
	/// </summary>
	public static GameObject Prefab(string name, params Type[] components) {
		if (!prefabShelf) {
			prefabShelf = new GameObject("Prefabs");
			prefabShelf.SetActive(false);
		}
		GameObject go = new GameObject(name, components);
		go.transform.parent = prefabShelf.transform;
		return go;
	}

	/// <summary>
	/// A scene object whose inspector fields are set (by fill) before it wakes, as the scene loader does.
	/// </summary>
	public static T Placed<T>(string name, Vector3 position, Action<T> fill = null) where T : Component {
		GameObject go = new GameObject(name);
		go.SetActive(false);
		go.transform.position = position;
		T c = go.AddComponent<T>();
		if (fill != null) fill(c);
		go.SetActive(true);
		return c;
	}

	public static BoxCollider BoxOn(GameObject go, Vector3 size, bool trigger, int layer = 0) {
		BoxCollider box = go.GetComponent<BoxCollider>() ?? go.AddComponent<BoxCollider>();
		box.size = size;
		box.isTrigger = trigger;
		go.layer = layer;
		return box;
	}

	public static Rigidbody BodyOn(GameObject go, bool kinematic, bool gravity = true) {
		Rigidbody body = go.GetComponent<Rigidbody>() ?? go.AddComponent<Rigidbody>();
		body.isKinematic = kinematic;
		body.useGravity = gravity;
		return body;
	}

	public static Transform Point(string name, Vector3 position, Transform parent = null) {
		Transform t = new GameObject(name).transform;
		t.position = position;
		if (parent != null) t.parent = parent;
		return t;
	}
}
