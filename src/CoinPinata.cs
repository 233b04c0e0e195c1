/*
 * Handles a hit reported through HitComplete when no other object took it. It plays an optional
 * death effect and takes a random number of coins from the injected pool, placed around this
 * position. Each coin gets upward velocity, spin and the FX pool. The rigidbody's object is then
 * handed to the checkpoint registry so a restore can bring it back. Pool and FXPool must be set
 * before a hit, and the read-only properties expose what a pool owner needs to size its pools.
 */
using UnityEngine;

public class CoinPinata : MonoBehaviour {

	public GameObject coin;
	public GameObject fxToPool;
	public int minNumber;
	public int maxNumber;
	public GameObject deathEffect;

	public Vector3 forceAmount;

	public Vector3 minScatterSpeed;
	public Vector3 maxScatterSpeed;
	public float minScatterRotation;
	public float maxScatterRotation;
	public float spawnVariation;

	private ObjectPool pool;
	public ObjectPool Pool { set { pool = value; } }

	private ObjectPool fxPool;
	public ObjectPool FXPool { set { fxPool = value; } }

	public int MaxCoinsToSpawn {
		get { return maxNumber; }
	}

	public GameObject Prefab {
		get { return coin; }
	}

	public GameObject PrefabFX {
		get { return fxToPool; }
	}

	void HitComplete(bool otherTookHit) {
		if(!otherTookHit) {
			if(deathEffect) {
				Instantiate(deathEffect, transform.position, Quaternion.identity);
			}
			
			// Integer Random.Range excludes the maximum, so minNumber 3 and maxNumber 6 yield 3, 4
			// or 5 coins.
			int number = Random.Range(minNumber, maxNumber);
			for(int i=0; i<number; i++) {
				float x = Random.Range(-spawnVariation, spawnVariation);
				float y = Random.Range(-spawnVariation, spawnVariation);
				GameObject go = pool.PoolInstantiate(coin, transform.position + new Vector3(x, y, 0), Random.rotation) as GameObject;
				
				// A null from an exhausted pool ends spawning for this hit instead of skipping a
				// single coin.
				if(go == null) {
					break;
				}
				
				GravityCollectible coll = go.GetComponentInChildren<GravityCollectible>();
				if(coll) {
					coll.FXPool = fxPool;
				}

				Vector3 speed = Random.onUnitSphere;
				speed.x *= Random.Range(minScatterSpeed.x, maxScatterSpeed.x);
				speed.y = Mathf.Abs(speed.y) * Random.Range(minScatterSpeed.y, maxScatterSpeed.y);
				speed.z = 0;
				
				go.rigidbody.velocity = speed;
				go.rigidbody.angularVelocity = Random.onUnitSphere * Random.Range(minScatterRotation, maxScatterRotation);
				
			}

			// The registry only deactivates objects it has registered; any other object is
			// destroyed outright.
			Singleton<CheckpointRegistry>.Instance.DestroyObject(
				collider.attachedRigidbody.gameObject);
		}
	}

}
