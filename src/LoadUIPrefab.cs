/*
 * Asks the UI manager to spawn the assigned prefab at start.
 */
using UnityEngine;

public class LoadUIPrefab : MonoBehaviour {
	public GameObject prefab;
	
	void Start() {
		Singleton<UIManager>.Instance.SpawnPrefab(prefab);
	}
}
