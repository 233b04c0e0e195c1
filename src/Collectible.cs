/*
 * On a trigger or collision hit, first runs HitObject's own handling. It then spawns an optional
 * death effect and a copy of the configured light that fades and removes itself over lightDieTime.
 * Finally it passes the rigidbody's object to the checkpoint registry. Both handlers do the same
 * work after their base call.
 */
using UnityEngine;

public class Collectible : HitObject {

	public GameObject deathEffect;
	public Light light;
	public float lightDieTime = 1;

	// Use this for initialization
	public void OnTriggerEnter(Collider hit) {
		// Check base stuff
		base.OnTriggerEnter(hit);

		if(deathEffect) {
			Instantiate(deathEffect, transform.position, Quaternion.identity);
		}
		if(light) {
			Light l = Instantiate(light, transform.position, Quaternion.identity) as Light;
			DieAfterTime die = l.gameObject.AddComponent("DieAfterTime") as DieAfterTime;
			// Lifetime and fade duration share lightDieTime, so the copied light is removed as its
			// fade finishes.
			die.lifeTime = lightDieTime;
			LightFadeWithTime f = l.gameObject.AddComponent("LightFadeWithTime") as LightFadeWithTime;
			f.duration = lightDieTime;
			f.light = l;
			f.startingLightSize = l.range;
		}

		// Uses the attached rigidbody's object, which can be a parent of this collider, so the
		// whole collectible is removed.
		Singleton<CheckpointRegistry>.Instance.DestroyObject(
			collider.attachedRigidbody.gameObject);
	}

	public void OnCollisionEnter(Collision hit) {
		// Check base stuff
		base.OnCollisionEnter(hit);

		if(deathEffect) {
			Instantiate(deathEffect, transform.position, Quaternion.identity);
		}
		if(light) {
			Light l = Instantiate(light, transform.position, Quaternion.identity) as Light;
			DieAfterTime die = l.gameObject.AddComponent("DieAfterTime") as DieAfterTime;
			die.lifeTime = lightDieTime;
			LightFadeWithTime f = l.gameObject.AddComponent("LightFadeWithTime") as LightFadeWithTime;
			f.duration = lightDieTime;
			f.light = l;
			f.startingLightSize = l.range;
		}

		Singleton<CheckpointRegistry>.Instance.DestroyObject(
			collider.attachedRigidbody.gameObject);
	}
}
