/*
 * Removes its object lifeTime seconds after Start or after a pool reset. A pooled object goes back
 * to its pool, otherwise the checkpoint registry removes it if one existed at Start, otherwise it
 * is destroyed outright.
 */
using UnityEngine;

public class DieAfterTime : MonoBehaviour
{
    public float lifeTime;

    private bool checkpointRegistryExists;

    private float startTime;
    private ObjectPool pool;

    void PoolAllocate(ObjectPool parentPool)
    {
        pool = parentPool;
    }

    void PoolReset()
    {
        startTime = Time.time;
    }

    void Start()
    {
        startTime = Time.time;
        // Read once here, so a registry created after Start is never used.
        checkpointRegistryExists = CheckpointRegistry.Exists;
    }

    void Update()
    {
        if(Time.time > startTime + lifeTime)
        {
            if(pool)
            {
                pool.PoolDestroy(gameObject);
            }
            else if(checkpointRegistryExists)
            {
                CheckpointRegistry.Instance.DestroyObject(gameObject);
            }
            else
            {
                Destroy(gameObject);
            }
        }
    }

    void OnCheckpointRestored()
    {
        CheckpointRegistry.Instance.DestroyObject(gameObject);
    }
}
