public class ProjectileControl : UnityEngine.MonoBehaviour {
	public float dieAfterDelay;
	public Constants.Layers dontDieOnHitLayer;
	public bool respectHitDeathLayer;
	public UnityEngine.GameObject spawnOnHitDeathObject;
	public bool dieWhenOffscreen = true;
	public bool dieOnHit = true;
	public bool givePlayerTimeOnHit = true;
	public ProjectileControl() {}
	/// <summary>
	/// A delay of 0 or less turns timed death off.
	/// </summary>
	public void Start() {
		if (dieAfterDelay > 0f) {
			StartCoroutine(TimedDeath());
		}
	}
	private System.Collections.IEnumerator TimedDeath() {
		yield return new UnityEngine.WaitForSeconds(dieAfterDelay);
		if (spawnOnHitDeathObject != null) {
			UnityEngine.Object.Instantiate(spawnOnHitDeathObject, transform.position, UnityEngine.Quaternion.identity);
		}
		// Removal goes through CheckpointRegistry rather than Destroy, so checkpoint handling can
		// track it.
		Singleton<CheckpointRegistry>.Instance.DestroyObject(gameObject);
	}
	public void OnBecameInvisible() {
		if (dieWhenOffscreen) {
			Singleton<CheckpointRegistry>.Instance.DestroyObject(gameObject);
		}
	}
	public void OnTriggerEnter(UnityEngine.Collider other) {
		if (dieOnHit) {
			// With respectHitDeathLayer set, hits on dontDieOnHitLayer are ignored; otherwise
			// every hit kills the projectile.
			if (respectHitDeathLayer && other.gameObject.layer != (int)dontDieOnHitLayer || !respectHitDeathLayer) {
				if (spawnOnHitDeathObject != null) {
					UnityEngine.Object.Instantiate(spawnOnHitDeathObject, transform.position, UnityEngine.Quaternion.identity);
				}
				Singleton<CheckpointRegistry>.Instance.DestroyObject(gameObject);
			}
		}
		// The player is credited on every trigger hit, even when the projectile survives it.
		UnityEngine.GameObject player = UnityEngine.GameObject.FindWithTag("Player");
		if (player) {
			player.GetComponent<KnightInventory>().ActionSuccessful();
		}
	}
}
