/*
 * Asks the UI manager to spawn the assigned prefab once, when this object starts.
 */
using UnityEngine;

public class UISpawnOnStart : MonoBehaviour 
{
	public GameObject uiPrefab;

	private void Start()
	{
		UIManager.Instance.SpawnPrefab(uiPrefab);
	}
}
