using UnityEngine;

/// <summary>
/// Shrinks light.range to zero over duration. Example: range 10 over 1 s drops 10 per second.
/// </summary>
public class LightFadeWithTime : MonoBehaviour {
	/******************************************************************************
  * Incremental fade, use light.range, so dynamic lights work
  ******************************************************************************/
	public Light light;
	public float duration = 1.0f;
	public float startingLightSize = 10.0f;
	
	private float timer;
	private float increment; // Per second
	
	/******************************************************************************
  * Setup
  ******************************************************************************/
	void Start() {
		// The rate comes from startingLightSize, not the light's current range. A duration of 0
		// gives an infinite rate.
		increment = startingLightSize/duration;
		timer = Time.time + duration;
	}
	
	/******************************************************************************
  * Incremently fade
  ******************************************************************************/
	void Update() {
		// Only fade if the light is around and timer isn't done
		if (light && timer > Time.time) {
			// MoveTowards stops at 0, so the range never goes negative.
			light.range = Mathf.MoveTowards(light.range, 0, Time.deltaTime * increment);
		}
	}
}
