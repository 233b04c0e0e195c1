/*
 * Plays a projectile animation, can attach a trail effect to the animated transform, and can keep
 * renderMesh hidden for timeBeforeShowingObject seconds. A collision, a trigger contact or a
 * HitComplete message destroys the object through the checkpoint registry, spawning destroyedFX at
 * most once.
 */
using UnityEngine;

public class FlyingArrow : MonoBehaviour {
	public GameObject destroyedFX;
	public GameObject trailFX;
	public Renderer renderMesh;
	public float timeBeforeShowingObject;

	public Animation anim;

	bool triggered;
	GameObject spawnedTrailFX;
	float timer;

	bool died;


	void HitComplete(bool otherTookHit) {
		Die();
	}


	void OnCollisionEnter() {
		Die();
	}
	
	void OnTriggerEnter() {
		Die();
	}


	// Update is called once per frame
	void Update () {
		if(triggered == true) {
			// Once the mesh is shown, the trail is removed as soon as the animation stops.
			if(anim.isPlaying == false && spawnedTrailFX != null) {
				Destroy (spawnedTrailFX);
			}
		} else {
			// The timer is only set in Start when renderMesh exists; without one, triggered is
			// already true and this branch never runs.
			if (timer < Time.time && renderMesh != null) {
				renderMesh.enabled = true;
				triggered = true;
			}
		}
	}

	void Die() {
		if(!died) {
			died = true;
			// Without renderMesh, the effect appears at the animated transform's position rather
			// than at this object's own position.
			if(destroyedFX != null && renderMesh == null) {
				Instantiate (destroyedFX, anim.transform.position, Quaternion.identity);
			} else if (destroyedFX != null && renderMesh != null) {
				Instantiate (destroyedFX, transform.position, Quaternion.identity);
			}
		}
		// The died flag guards only the effect, so the registry is asked to destroy the object on
		// every call.
		Singleton<CheckpointRegistry>.Instance.DestroyObject(gameObject);
	}

	// Use this for initialization
	void Start () {
		anim.Play ();
		if ( trailFX ) {
			spawnedTrailFX = Instantiate (trailFX, anim.transform.position, Quaternion.identity) as GameObject;

			spawnedTrailFX.transform.parent = anim.transform;
		}

		if ( renderMesh != null ) {
			timer = Time.time + timeBeforeShowingObject;
			renderMesh.enabled = false;
		} else {
			triggered = true;
		}
	}
}
