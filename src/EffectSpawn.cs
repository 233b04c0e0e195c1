/*
 * Spawns the effect prefab at this collider's bounds, nearest the object entering the trigger.
 */
using UnityEngine;

public class EffectSpawn : MonoBehaviour {
	public GameObject effectToSpawn;
	
	void OnTriggerEnter(Collider hit) {
		if(effectToSpawn) {
			GameObject effect = Instantiate(effectToSpawn) as GameObject;
			effect.transform.position = collider.ClosestPointOnBounds(hit.transform.position);
		}
	}
}
