/*
 * Keeps a rock hidden and kinematic until the player passes below it within trigger range, then
 * drops it with random spin while its ambient particles and audio stop. Any collision or trigger
 * contact after that breaks it. Breaking may credit the player, spawns debris with random
 * velocity, scale and spin, shakes the camera, and removes the rock through the checkpoint
 * registry. Restoring a rock that has fallen since the save puts it back to rest and restarts its
 * particles and audio.
 */
using UnityEngine;

public class FallingRockControl : CheckpointBehavior {
	public float horizontalTriggerDistance, verticalTriggerDistance = 5.0f;
	
	public GameObject deathEffect;
	
	public GameObject[] scatterObjects;
	public Renderer rockRenderer;
	
	//old way
	public ParticleEmitter[] fallingParticles;
	
	//new way
	public ParticleSystem[] fallingParticleSystem;
	/// <summary>
	/// Rates saved in Awake so RestoreState can turn emission back on after Activate sets it to
	/// zero.
	/// </summary>
	private float[] particleSystemEmissionRate;
	
	public AudioController particleAudio;
	public AudioSet fallSoundSet;
	
	public float minInitialRotation, maxInitialRotation;
	public Vector2 minScatterSpeed, maxScatterSpeed;
	public float minScatterScale, maxScatterScale;
	public float minScatterRotation, maxScatterRotation;
	public float shakeMagnitude, shakeJitterDuration;
	
	public Animation animation;
	public string animationName;
	
	private bool shouldShowParticles = true;
	// getter for shouldShowParticles
	public bool GetShouldShowParticles() {
		return shouldShowParticles;
	}
	
	void Awake()
	{
		particleSystemEmissionRate = new float[fallingParticleSystem.Length];
		
		//loop and store the emission rates
		for(int i = 0; i < fallingParticleSystem.Length; i++)
		{
			particleSystemEmissionRate[i] = fallingParticleSystem[i].particleSystem.emissionRate;
			Logger.Log ("particle "+i+" is "+particleSystemEmissionRate[i]);
		}
	}
	
	void Start() {
		state = State.Idle;
		
		target = GameObject.FindWithTag("Player");
		
		GameObject mainCamera = GameObject.FindWithTag("MainCamera");
		
		gameCamera = mainCamera.GetComponent<FollowCameraScript>();
		
		rigidbody.isKinematic = true;
		
		rockRenderer.enabled = false;
	}
	
	void Update() {
		if(state == State.Idle) {
			float horizontalDistance = Mathf.Abs(target.transform.position.x - transform.position.x);
			float verticalDistance = transform.position.y - target.transform.position.y;
			float zDistance = Mathf.Abs (transform.position.z - target.transform.position.z);
			
			//only activate when they are close in both the X and Z axies but are above the target
			if(horizontalDistance < horizontalTriggerDistance && verticalDistance < verticalTriggerDistance && verticalDistance > 0 && zDistance < 1.0f) {
				Activate (false);
			}
		}
	}
	
	enum State {
		Idle, Attack
	}
	State state, checkpointState;
	
	GameObject target;
	
	bool giveTimeForHittingGround;
	/// <summary>
	/// Only acts while idle, so repeated triggers do nothing; giveTimeOnLand decides whether
	/// breaking later credits the player, and Update passes false.
	/// </summary>
	void Activate(bool giveTimeOnLand) {
		if(state == State.Idle) {
			giveTimeForHittingGround = giveTimeOnLand;
			rigidbody.isKinematic = false;
			// The fall starts with a downward speed of one unit per second.
			rigidbody.velocity= Vector3.up * -1f;
			state = State.Attack;
			
			rockRenderer.enabled = true;
			
			rigidbody.angularVelocity = Random.onUnitSphere * Random.Range(minInitialRotation, maxInitialRotation);
			
			for(int i = 0; i < fallingParticles.Length; i++) {
				fallingParticles[i].emit = false;
			}
			
			for(int i = 0; i < fallingParticleSystem.Length; i++)
			{
				fallingParticleSystem[i].particleSystem.emissionRate = 0;
			}
			
			if(particleAudio)
				particleAudio.FadeOut();
			
			fallSoundSet.Play(transform);
			
			if(animation)
				animation.Play();
			
			shouldShowParticles = false;
		}
	}
	
	FollowCameraScript gameCamera;
	
	void OnCollisionEnter() {
		Die();
	}
	
	void OnTriggerEnter() {
		Die();
	}
	
	void Die() {
		// Contacts while idle are ignored, so only a falling rock breaks.
		if(state != State.Idle) {
			if(giveTimeForHittingGround) {
				// reward player for killing a rock
				GameObject player = GameObject.FindWithTag("Player");
				if(player) {
					player.GetComponent<KnightInventory>().ActionSuccessful();
				}
			}
		
			if(deathEffect) {
				Instantiate(deathEffect, transform.position, Quaternion.identity);
			}
			
			if(scatterObjects.Length > 0) {
				for(int i = 0; i < scatterObjects.Length; i++) {
					GameObject scatter = Instantiate(scatterObjects[i], transform.position, Random.rotation) as GameObject;
					
					Vector3 scatterVelocity = Random.onUnitSphere;
					scatterVelocity.x = scatterVelocity.x * Random.Range(minScatterSpeed.x, maxScatterSpeed.x);
					// The vertical part is made positive, so debris goes either way sideways but
					// only upward; z is zeroed so debris moves only in x and y.
					scatterVelocity.y = Mathf.Abs(scatterVelocity.y) * Random.Range(minScatterSpeed.y, maxScatterSpeed.y);
					scatterVelocity.z = 0f;
					
					scatter.rigidbody.velocity = scatterVelocity;
					
					// Scale is a random fraction of a value from the range; e.g. a fraction of 0.5
					// and a pick of 2 give 1, so sizes can fall below minScatterScale.
					float scaleAmount = Random.value * Random.Range(minScatterScale, maxScatterScale);
					
					scatter.transform.localScale = Vector3.one * scaleAmount;
					
					scatter.rigidbody.angularVelocity = Random.onUnitSphere * Random.Range(minScatterRotation, maxScatterRotation);
				}
			}
			
			gameCamera.SetShake(shakeMagnitude, shakeJitterDuration);
			
			Singleton<CheckpointRegistry>.Instance.DestroyObject(gameObject);
		}
	}

	bool checkpointRockRendererEnabled;
	public override void SaveState() {
		checkpointState = state;
		checkpointRockRendererEnabled = rockRenderer.enabled;
	}
	
	public override void RestoreState() {
		// Only a rock that was idle at the save and has fallen since needs its body stopped and
		// its particles and audio restored; in every other case state and visibility are simply
		// copied back.
		if(checkpointState == State.Idle && state == State.Attack) {
			rigidbody.velocity = Vector3.zero;
			rigidbody.angularVelocity = Vector3.zero;
			rigidbody.isKinematic = true;
			
			for(int i = 0; i < fallingParticles.Length; i++) {
				fallingParticles[i].emit = true;
			}
			
			for(int i = 0; i < fallingParticleSystem.Length; i++)
			{
				fallingParticleSystem[i].particleSystem.emissionRate = particleSystemEmissionRate[i];
			}
			
			if(particleAudio)
				particleAudio.FadeIn();
			
			shouldShowParticles = true;
		}
		
		state = checkpointState;
		
		rockRenderer.enabled = checkpointRockRendererEnabled;
	}
}
