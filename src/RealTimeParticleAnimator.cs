/*
 * Advances the particle system each frame by the real time elapsed since the last frame, using
 * Simulate, so it keeps running while Time.timeScale is 0.
 */
using UnityEngine;

public class RealTimeParticleAnimator : MonoBehaviour
{
	private float lastTime = 0;

	private ParticleSystem particle;

	private void Awake()
	{
		particle = GetComponent<ParticleSystem>();
	}

	private void Start()
	{
		lastTime = Time.realtimeSinceStartup;
	}

	// Update is called once per frame
	void Update () 
	{
		float deltaTime = Time.realtimeSinceStartup-lastTime;

		particle.Simulate(deltaTime, true, false);

		lastTime = Time.realtimeSinceStartup;
	}
}
