/*
 * Handles pickups touched by a player, weapon or shield: it runs the base hit handling, plays the
 * collection sound, spawns an optional effect, then removes the rigidbody's object. Trigger and
 * collision contacts follow the same steps.
 */
using UnityEngine;

public class GravityCollectible : HitObject
{
    public GameObject deathEffect;
    private ObjectPool pool;
	
	public AudioSet collectionSFX;

    private ObjectPool fxPool;
    /// <summary>
    /// Write-only; without it no death effect spawns, even if deathEffect is set.
    /// </summary>
    public ObjectPool FXPool
    {
        set { fxPool = value; }
    }
 
    /// <summary>
    /// While pool stays null, removal goes through CheckpointRegistry instead.
    /// </summary>
    private void PoolAllocate(ObjectPool parentPool)
    {
        pool = parentPool;
    }
 
    public void OnTriggerEnter(Collider hit)
    {
        // Only the Player, Weapon and Shield layers collect; other contacts are ignored.
        if (hit.gameObject.layer == (int)Constants.Layers.Player || hit.gameObject.layer == (int)Constants.Layers.Weapon || hit.gameObject.layer == (int)Constants.Layers.Shield)
        {
            base.OnTriggerEnter(hit);
			collectionSFX.Play();
			
            if (deathEffect != null && fxPool != null)
            {
                fxPool.PoolInstantiate(deathEffect, transform.position, Quaternion.identity);

            }

            // Removes the attached rigidbody's object, which may be a parent of this collider's
            // object.
            if (pool != null)
                pool.PoolDestroy(collider.attachedRigidbody.gameObject);
            else
                CheckpointRegistry.Instance.DestroyObject(collider.attachedRigidbody.gameObject);
        }

    }
	
	/// <summary>
	/// Same steps as OnTriggerEnter, for non-trigger contacts.
	/// </summary>
	public void OnCollisionEnter(Collision hit)
    {
        if (hit.gameObject.layer == (int)Constants.Layers.Player || hit.gameObject.layer == (int)Constants.Layers.Weapon || hit.gameObject.layer == (int)Constants.Layers.Shield)
        {
            base.OnCollisionEnter(hit);
			collectionSFX.Play();
			
            if (deathEffect != null && fxPool != null)
            {
                fxPool.PoolInstantiate(deathEffect, transform.position, Quaternion.identity);

            }

            if (pool != null)
                pool.PoolDestroy(collider.attachedRigidbody.gameObject);
            else
                CheckpointRegistry.Instance.DestroyObject(collider.attachedRigidbody.gameObject);
        }

    }
}
