using UnityEngine;

/// <summary>
/// Base for the game's managers. Instance is the scene's active instance, or, when there is none, a
/// new GameObject named after T with T added and kept across scene loads. It declares no Awake so
/// subclasses can declare their own.
/// </summary>
public class Singleton<T> : MonoBehaviour where T : MonoBehaviour {
	private static T instance;

	public static T Instance {
		get {
			if (instance == null) {
				instance = (T)FindObjectOfType(typeof(T));
				if (instance == null) {
					GameObject go = new GameObject(typeof(T).Name);
					DontDestroyOnLoad(go);
					// A subclass's Awake may read Instance while AddComponent runs; the component is
					// registered before Awake, so the lookup above finds it and sets instance.
					T added = go.AddComponent<T>();
					if (instance == null) {
						instance = added;
					}
				}
			}
			return instance;
		}
	}

	/// <summary>
	/// True when an instance is alive; never creates one.
	/// </summary>
	public static bool Exists {
		get {
			if (instance == null) {
				instance = (T)FindObjectOfType(typeof(T));
			}
			return instance != null;
		}
	}
}
