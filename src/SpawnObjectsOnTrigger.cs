/*
 * When a trigger is entered while enabled, either spawns objects itself or hands the event to a
 * manager. With no manager set, once the cooldown has passed, it places one randomly chosen prefab
 * at each spawn location. With a manager, it sends HitTrigger with this component, so the manager
 * can call SpawnObjects. Spawned objects get a DieAfterTime lifetime when deleteInSeconds is
 * positive.
 */
using System;
using UnityEngine;

//
// Script to create a object on a Trigger
//

public class SpawnObjectsOnTrigger : MonoBehaviour
{
    public GameObject manager;

    public GameObject[] spawnObjects;

    public Vector3[] spawnObjectsOffset;

    public GameObject[] spawnLocs;

    GameObject[] spawnedObjects;

    public float cooldown;

    public float deleteInSeconds;
    float timer;

    void OnTriggerEnter()
    {
        if (enabled)
        {
            if (manager == null)
            {
                if (timer < Time.time)
                    SpawnObjects();
            }
            else
            {
                manager.SendMessage("HitTrigger", this, SendMessageOptions.DontRequireReceiver);
            }
        }
    }

    public void SpawnObjects()
    {
        Logger.Log("spawn guys");
        for (int i = 0; i < spawnLocs.Length; i++)
        {
            int index = UnityEngine.Random.Range(0, spawnObjects.Length);
            // The offset is indexed by the chosen prefab, not the location, so spawnObjectsOffset
            // needs an entry for every prefab in spawnObjects.
            GameObject obj = Instantiate(spawnObjects[index], spawnLocs[i].transform.position + spawnObjectsOffset[index], Quaternion.identity) as GameObject;
            if (deleteInSeconds > 0)
            {
                DieAfterTime die = obj.AddComponent<DieAfterTime>();
                die.lifeTime = deleteInSeconds;
            }
        }

        timer = Time.time + cooldown;
    }
}
