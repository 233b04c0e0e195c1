/*
 * Moves the object from its starting position to the HUD gear position over duration seconds,
 * easing each axis with Mathfx.Sinerp, then destroys it after it has sat at the target for
 * delayAfterTargetReached more seconds. Particle emission is cut to zero after emissionDuration,
 * independently of the movement.
 */
using UnityEngine;

public class UIWindUpEffect : MonoBehaviour {

    public float duration;
    public float emissionDuration;
    public float delayAfterTargetReached;

    public ParticleSystem emitter;

    Vector3 startPosition;
    Vector3 targetPosition;

    float elapsedTime;

	// Use this for initialization
	void Start () {
        startPosition = transform.position;
        targetPosition = Singleton<HUDManager>.Instance.GearPosition;

	}
	
	// Update is called once per frame
	void Update () {
        elapsedTime += Time.deltaTime;
        // Example: duration 2 with 1 second elapsed gives 0.5, halfway along the eased path.
        float percentComplete = elapsedTime / duration;

        if (elapsedTime > emissionDuration)
        {
            //stop emitting
            if (emitter)
            {
                emitter.emissionRate = 0;
            }
        }


        if (percentComplete > 1)
        {
            transform.position = targetPosition;
            if (elapsedTime > duration + delayAfterTargetReached)
            {
                Destroy(gameObject);
            }
        }
        else
        {
            Vector3 tempLocation = Vector3.zero;
            tempLocation.x = Mathfx.Sinerp(startPosition.x, targetPosition.x, percentComplete);
            tempLocation.y = Mathfx.Sinerp(startPosition.y, targetPosition.y, percentComplete);
            tempLocation.z = Mathfx.Sinerp(startPosition.z, targetPosition.z, percentComplete);
            transform.position = tempLocation;
        }

	}
}
