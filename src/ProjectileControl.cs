/*
 * Removes a projectile through CheckpointRegistry after a delay, when it leaves view, or when it
 * enters a trigger, spawning an optional hit effect for the delay and hit cases. Every trigger
 * contact also reports a successful action to the player's KnightInventory.
 */
using UnityEngine;

public class ProjectileControl : MonoBehaviour {
	public float dieAfterDelay;
	public Constants.Layers dontDieOnHitLayer;
	public bool respectHitDeathLayer;
	public GameObject spawnOnHitDeathObject;
	public bool dieWhenOffscreen = true;
	public bool dieOnHit = true;
	public bool givePlayerTimeOnHit = true;
	public void Start() {
		// A delay of zero or less starts no timed removal.
		if (dieAfterDelay > 0f) {
			StartCoroutine(TimedDeath());
		}
	}
	private System.Collections.IEnumerator TimedDeath() {
		yield return new WaitForSeconds(dieAfterDelay);
		if (spawnOnHitDeathObject != null) {
			Object.Instantiate(spawnOnHitDeathObject, transform.position, Quaternion.identity);
		}
		Singleton<CheckpointRegistry>.Instance.DestroyObject(gameObject);
	}
	public void OnBecameInvisible() {
		if (dieWhenOffscreen) {
			Singleton<CheckpointRegistry>.Instance.DestroyObject(gameObject);
		}
	}
	public void OnTriggerEnter(Collider other) {
		if (dieOnHit) {
			// With respectHitDeathLayer off, any hit removes the projectile; with it on, hits on
			// dontDieOnHitLayer are ignored.
			if (respectHitDeathLayer && other.gameObject.layer != (int)dontDieOnHitLayer || !respectHitDeathLayer) {
				if (spawnOnHitDeathObject != null) {
					Object.Instantiate(spawnOnHitDeathObject, transform.position, Quaternion.identity);
				}
				Singleton<CheckpointRegistry>.Instance.DestroyObject(gameObject);
			}
		}
		// This runs even when dieOnHit is off or the layer was exempt, and it expects the Player
		// object to have a KnightInventory.
		GameObject player = GameObject.FindWithTag("Player");
		if (player) {
			player.GetComponent<KnightInventory>().ActionSuccessful();
		}
	}
}
