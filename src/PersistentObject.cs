/*
 * Keeps its GameObject alive across scene loads from Awake onward.
 */
using UnityEngine;

public class PersistentObject : MonoBehaviour {
	private void Awake() {
		Object.DontDestroyOnLoad(gameObject);
	}
}
