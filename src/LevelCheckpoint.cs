/*
 * When any collider enters the trigger, disables its own collider so it fires once, activates
 * every particle object, plays the sound set and records the checkpoint.
 */
using UnityEngine;

public class LevelCheckpoint : MonoBehaviour 
{
    public GameObject spawnWindupKeyPosition;

    public GameObject[] checkpointParticles;

    public AudioSet checkpointSFXSet;

    private void OnTriggerEnter(Collider hit)
    {
        this.collider.enabled = false;

        for (int i = 0; i < this.checkpointParticles.Length; i++)
        {
            this.checkpointParticles[i].SetActive(true);
        }
        this.checkpointSFXSet.Play();

        Singleton<CheckpointRegistry>.Instance.SetCheckpoint();
    }
}
