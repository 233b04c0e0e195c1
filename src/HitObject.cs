/*
 * Turns physics contacts on this object into "Hit" messages that carry one reused HitRecord, sends
 * them up the hierarchy of whatever was touched, and spawns a throttled hit effect. The record is
 * created in Start, so HitType must not be set before Start has run. Receivers can answer through
 * HitResponse, which passes the outcome to this object's ancestors as "HitComplete".
 */
using UnityEngine;

public class HitObject : MonoBehaviour
{
	float delayBetweenSpawnEffects = 2.0f;

	public HitRecord.HitType hitType;
	public GameObject hitEffect;

	public HitRecord.HitType HitType {
		get { return hitType; }
		set { 
			hitType = value;
			record.Type = value;
		}
	}

	private float timer;
	HitRecord record;
	
	public void Start()
	{
		record = new HitRecord(gameObject, hitType);
	}
	
	public void OnTriggerEnter(Collider other)
	{
		// The collider is attached only while the message call runs and is cleared right after, so
		// receivers must read it inside Hit and not keep it.
		record.Collider = other;
		other.gameObject.SendMessageUpwards("Hit", record, SendMessageOptions.DontRequireReceiver);
		record.Collider = null;
		
		// Effects are throttled by the 2 second delay: a contact at time 10 spawns one and sets
		// timer to 12, so contacts before 12 spawn none.
		if (hitEffect != null && timer < Time.time) {
			Instantiate(hitEffect, transform.position, Quaternion.identity);
			timer = Time.time + delayBetweenSpawnEffects;
		}
	}
	
	public void OnCollisionEnter(Collision other)
	{
		record.Collider = other.collider;
		record.Collision = other;
		other.contacts[0].otherCollider.gameObject.SendMessageUpwards("Hit", record, SendMessageOptions.DontRequireReceiver);
		record.Collider = null;
		record.Collision = null;

		if (hitEffect != null && timer < Time.time) {
			Instantiate(hitEffect, transform.position, Quaternion.identity);
			timer = Time.time + delayBetweenSpawnEffects;
		}
	}
	
	public void OnParticleCollision(GameObject other)
	{
		record.Collider = other.collider;
		other.gameObject.SendMessageUpwards("Hit", record, SendMessageOptions.DontRequireReceiver);
		record.Collider = null;
	}
	
	public void HitResponse(bool otherTookHit)
	{
		gameObject.SendMessageUpwards("HitComplete", otherTookHit, SendMessageOptions.DontRequireReceiver);
	}

}
