using UnityEngine;

//
// Script to make the particleEmiter stop after a set time
//

public class StopEmitAfterTime : MonoBehaviour
{
    public float lifeTime;
    float startTime;


    void Start()
    {
        startTime = Time.time;
    }

    void Update()
    {
        // startTime -1 marks the emitter as already stopped so the component is fetched only once.
        if (startTime >= 0 && Time.time > (startTime + lifeTime))
        {
            this.gameObject.GetComponent<ParticleEmitter>().emit = false;
            startTime = -1;
        }
    }
}
