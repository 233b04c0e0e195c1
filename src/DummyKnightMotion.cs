using UnityEngine;

/// <summary>
/// Resolves incoming hits against the shield-up and sword volumes, then always tells the other
/// object through HitResponse whether it landed its hit.
/// </summary>
public class DummyKnightMotion : MonoBehaviour {
	public GameObject shieldUpVolume, swordVolume;
	
	void Hit(HitRecord hit) {
		bool otherTookHit = false;
		
		if(hit.Type == HitRecord.HitType.KillInstantly) {
			// kill the player instantly; no response required.
			otherTookHit = true;
		}
		else if(hit.Type == HitRecord.HitType.Water || hit.Type == HitRecord.HitType.Pit) {
			// dies to water or pit collision, regardless of directional changes.
			otherTookHit = true;
			gameObject.SendMessage("ReceivedHit", hit.Type, SendMessageOptions.DontRequireReceiver);
		}
		else if(hit.Type == HitRecord.HitType.DisconnectCamera) {
			// unparent the camera, throwing it out into the world.
			GameObject mainCamera = GameObject.FindWithTag("MainCamera");
			
			if(mainCamera != null) {
				FollowCameraScript follow = mainCamera.GetComponent<FollowCameraScript>();
				
				if(follow) {
					follow.FollowTarget = null;
				}
			}

			otherTookHit = true;
		}
		else if(hit.Type == HitRecord.HitType.TimeOver) {
			// time running out; no response required.
			otherTookHit = true;
		}
		else if(hit.Type == HitRecord.HitType.Default || hit.Type == HitRecord.HitType.ShieldBlockable || hit.Type == HitRecord.HitType.Enemy) {
			// normal collision; time to defer to the inventory.
			Vector3 actionPosition = transform.position - hit.Other.transform.position;
			// Point one third of the way from the other object toward this one, e.g. other at x=0
			// and knight at x=3 gives x=1; it is passed as the action position.
			actionPosition /= 3.0f; actionPosition += hit.Other.transform.position;
			
			if(hit.Type == HitRecord.HitType.ShieldBlockable) {
				// the hit lands unless the shield is up.
				otherTookHit = !shieldUpVolume.activeInHierarchy;
				if(shieldUpVolume.activeInHierarchy) {
					// we hit something shield-blockable directly; award the shield-up increment.
					gameObject.SendMessage("ActionSuccessful", actionPosition, SendMessageOptions.DontRequireReceiver);
				}
			}
			else {
				// A direct hit on a volume collider counts even when no Collision data comes with
				// the hit.
				bool shieldPointHit = hit.Collider == shieldUpVolume.collider, swordPointHit = hit.Collider == swordVolume.collider;
				
				// Trigger-based hits carry no Collision, so contacts are scanned only when one
				// exists.
				if(hit.Collision != null) {
					// defer to full collision detection for more accurate checks.
					for(int i = 0; i < hit.Collision.contacts.Length; i++) {
						ContactPoint point = hit.Collision.contacts[i];
						
						if(point.thisCollider == shieldUpVolume.collider || point.otherCollider == shieldUpVolume.collider) {
							shieldPointHit = true;
						}
						if(point.thisCollider == swordVolume.collider || point.otherCollider == swordVolume.collider) {
							swordPointHit = true;
						}
					}
				}
				
				bool trackInHit = false, notifyAction = false;
				
				// The shield branch takes priority: with the shield up and hit, the sword is never
				// checked for this hit.
				if(shieldUpVolume.activeInHierarchy && shieldPointHit) {
					// player is holding shield up and shield hit something; check if it's a "guard".
					// a guard counts only when the other object is moving in the direction of gravity, i.e. pushing DOWN on the player.
					// guards which are not pushing down do not protect, and the player does not gain charge.
					if(hit.Other.rigidbody) {
						// A near-zero vertical speed is treated as not moving, so Mathf.Sign on a
						// tiny or zero value cannot count it as falling.
						if(Mathf.Abs(hit.Other.rigidbody.velocity.y) > 0.001f) {
							if(Mathf.Sign(hit.Other.rigidbody.velocity.y) == Mathf.Sign(Physics.gravity.y)) {
								trackInHit = true; notifyAction = true;
							}
						}
					}
				}
				else if(swordVolume.activeInHierarchy) {
					// player is striking with sword; any sword point hit or enemy contact counts as tracked.
					trackInHit = swordPointHit || hit.Type == HitRecord.HitType.Enemy;
					
					// however, the attack is successful only if it was an enemy hit with the sword itself.
					notifyAction = swordPointHit && hit.Type == HitRecord.HitType.Enemy;
				}
				
				if(notifyAction) {
					// notify the inventory of a completed action, awarding manual charge.
					gameObject.SendMessage("ActionSuccessful", actionPosition, SendMessageOptions.DontRequireReceiver);
				}
				
				// A tracked guard or sword hit means the other object did not land its hit;
				// anything untracked counts as taken.
				otherTookHit = !trackInHit;
			}
		}
		else {
			// singular hit action (item, cannon shell, etc.)
			gameObject.SendMessage("ReceivedHit", hit.Type, SendMessageOptions.DontRequireReceiver);
			otherTookHit = true;
		}
		
		// notify the hostile object regarding its conquest.
		hit.Other.SendMessage("HitResponse", otherTookHit, SendMessageOptions.DontRequireReceiver);
	}
}
