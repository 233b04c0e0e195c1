/*
 * On entering any trigger it spawns deathFX at its pose, if one is set, then removes itself
 * through the checkpoint registry.
 */
using UnityEngine;

public class DieOnCollision : MonoBehaviour
{
    public GameObject deathFX;

    void OnTriggerEnter (Collider other)
    {
        if (deathFX)
        {
            Instantiate(deathFX, transform.position, transform.rotation);
        }
        CheckpointRegistry.Instance.DestroyObject(this.gameObject);
    }
}
