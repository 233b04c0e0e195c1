/*
 * Drives a hovering enemy that circles a fixed center point until the player is close and below
 * it. When that happens it switches to physics, gets a vertical launch velocity and turns toward a
 * fixed attack orientation. Start raises the bat to correctHeight above the surface found by a
 * downward raycast and stores that spot as the orbit center. Update then places it each frame
 * while Idle and blends its rotation during AttackSetup. Collisions and trigger contacts destroy
 * it, with an optional effect and a camera shake, but only after it has left Idle.
 */
using UnityEngine;

public class FireBatControl : MonoBehaviour {
	public float orbitRadius;
	public float orbitSpeed;
	public float noiseMagnitude;
	public float noiseFrequency;
	public Animation anim;
	public float viewPlayerDistance;
	public float attackDistance;
	public Vector3 diveSpeed;
	private enum State {Idle, AttackSetup, Attack};
	private Vector3 centerPoint;
	private GameObject target;
	private bool diving;
	private Quaternion lastRotation;
	private float orientationFadeTimer;
	private Quaternion attackRotation;
	private State state;
	public float preDiveVerticalOffset = 1.0f;
	public float verticalTriggerDistance = 5.0f;
	public float diveFadeTime = 1.0f;
	public float correctHeight = 6.25f;
	private Vector3 offset = Vector3.zero;
	public Vector3 attackOrientation;
	public float orientationFadeTime;
	public GameObject deathEffect;
	public float shakeMagnitude;
	public float shakeJitterDuration;

	private FollowCameraScript gameCamera;
	
	// Use this for initialization
	void Start () {
		state = State.Idle;
		anim.Play("idle");
		diving = false;
		target = GameObject.FindWithTag("Player");
		orientationFadeTimer = 0.0f;
		attackRotation = Quaternion.Euler(attackOrientation);

		int layerMask = Constants.MakeLayerMask(new Constants.Layers[] {Constants.Layers.SolidToPlayer, Constants.Layers.SolidToPlayerTriggerTouch});
		RaycastHit hit = new RaycastHit();
		// The ray reaches 20 units down against the two solid layers; if nothing is hit, the spawn
		// position itself becomes centerPoint.
		bool hitSomething = Physics.Raycast(transform.position, -Vector3.up, out hit, 20, layerMask);
		if (hitSomething) {
			offset = transform.position;
			offset.y = hit.point.y + correctHeight;
			transform.position = offset;
		} else {
			Logger.Log("No FireBat Surface Found!");
		}

		centerPoint = transform.position;

		// Need to get the main camera...
		GameObject mainCamera = GameObject.FindWithTag("MainCamera");
		gameCamera = mainCamera.GetComponent<FollowCameraScript>();
	}
	
	// Update is called once per frame
	void Update () {
		if(state == State.Idle) {
			float x = Mathf.Sin(Time.time * orbitSpeed);
			float z = Mathf.Cos(Time.time * orbitSpeed);
			offset = Vector3.zero;
			offset.x = x;
			offset.z = z;
			float distToTargetX = Mathf.Abs(target.transform.position.x - transform.position.x);
			float distFromTargetY = transform.position.y - target.transform.position.y;
			// Only the X gap is compared horizontally, so Z separation is ignored; the bat must
			// also be above the player by less than verticalTriggerDistance.
			if(distToTargetX < attackDistance && distFromTargetY < verticalTriggerDistance && distFromTargetY > 0) {
				rigidbody.isKinematic = false;
				// Scale keeps only the y part of diveSpeed, so diveSpeed (3,-8,2) gives a velocity
				// of (0,-8,0).
				rigidbody.velocity = Vector3.Scale(Vector3.up, diveSpeed);
				state = State.AttackSetup;
			}
			if(distToTargetX < viewPlayerDistance && distFromTargetY < verticalTriggerDistance && distFromTargetY > 0) {
				if(!diving) {
					anim.CrossFade("dive", diveFadeTime);
					diving = true;
				}
				// The orbit shrinks as the player nears. With viewPlayerDistance 10 and an X gap
				// of 4, ratio is 0.4, the radius is 0.4 × orbitRadius, and the bat rises by 0.6 ×
				// preDiveVerticalOffset.
				float ratio = distToTargetX/viewPlayerDistance;
				float dampedOrbitRadius = ratio * orbitRadius;
				offset *= dampedOrbitRadius;
				offset.y = (1.0f - ratio) * preDiveVerticalOffset;
			}
			else {
				offset *= orbitRadius;
			}
			float n = Mathf.Cos(Time.time * noiseFrequency);
			offset.y += n * noiseMagnitude;
			transform.position = centerPoint + offset;
			// The bat faces outward along its orbit offset; lastRotation is the start pose for the
			// blend in AttackSetup.
			lastRotation = Quaternion.LookRotation(offset);
			transform.rotation = lastRotation;
		}
		else if(state == State.AttackSetup) {
			orientationFadeTimer += Time.deltaTime;
			// Slerp clamps its factor at 1, so the rotation holds at attackRotation once the timer
			// passes orientationFadeTime. Attack has no per-frame branch, so after that the
			// rigidbody alone moves the bat.
			transform.rotation = Quaternion.Slerp(lastRotation, attackRotation, orientationFadeTimer / orientationFadeTime);
			if(orientationFadeTimer > orientationFadeTime) {
				state = State.Attack;
			}
		}
	}
	
	void OnCollisionEnter() {
		Die();
	}

	void OnTriggerEnter() {
		Die();
	}

	void Die() {
		// Contacts made while Idle are ignored, so the bat cannot die during its orbit.
		if(state != State.Idle) {
			if ( deathEffect ) {
				Instantiate (deathEffect,transform.position,Quaternion.identity);
			}
			gameCamera.SetShake(shakeMagnitude, shakeJitterDuration);
			Singleton<CheckpointRegistry>.Instance.DestroyObject(gameObject);
		}
	}
}
