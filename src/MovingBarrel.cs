/*
 * A barrel hazard that stays still until the Player is within a horizontal window and the barrel
 * is less than a set height above it. From then on, each frame it moves forward and spins its art.
 * Any collision or trigger contact destroys it with an effect, scattered debris and camera shake.
 * The activated flag is stored and restored through the checkpoint hooks so that a restart returns
 * it to its saved state.
 */
using UnityEngine;

public class MovingBarrel : CheckpointBehavior 
{
	public float movementSpeed;
	public float horizontalTriggerDistance;
	public float verticalTriggerDistance;
	public Transform barrelArt;
	public GameObject deathEffect;
	public GameObject[] scatterObjects;
	public float minInitialRotation;
	public float maxInitialRotation;
	public Vector2 minScatterSpeed;
	public Vector2 maxScatterSpeed;
	public float minScatterScale;
	public float maxScatterScale;
	public float minScatterRotation;
	public float maxScatterRotation;
	public float shakeMagnitude;
	public float shakeJitterDuration;
	private float rotationY;
	private FollowCameraScript gameCamera;
	private bool activated;
	private GameObject target;
	private bool checkpointActivated;
	
	
	
	private void Start () 
	{
		GameObject cameraObj = GameObject.FindWithTag("MainCamera");
		gameCamera = cameraObj.GetComponent<FollowCameraScript>();
		// The spin is per frame, opposite in sign and proportional to speed; for example, a speed
		// of 0.1 gives -2 degrees per frame.
		rotationY = -movementSpeed * 20.0f;
		
		
		target = GameObject.FindWithTag("Player");
		activated = false;
	}
	
	
	private void Update () 
	{
		if(activated)
		{
			// Both the move and the spin are applied per frame with no Time.deltaTime factor.
			transform.Translate(Vector3.forward * movementSpeed);
			barrelArt.transform.Rotate(new Vector3(0.0f, rotationY, 0.0f));
		}
		else
		{
			float horizontalDistance = Mathf.Abs(target.transform.position.x - transform.position.x);
			// This value is signed: positive when the barrel is above the player. When the barrel
			// is below the player, the value is negative and always passes the vertical test.
			float verticalDistance = transform.position.y - target.transform.position.y;
			
			
			if(horizontalDistance < horizontalTriggerDistance && verticalDistance < verticalTriggerDistance)
			{
				activated = true;
			}
		}
	}
	
	public void TurnOn()
	{
		activated = true;
	}
	
	
	private void Die()
	{
		if(deathEffect)
		{
			Instantiate(deathEffect, transform.position, Quaternion.identity);
		}
		
		
		if(scatterObjects.Length > 0)
		{
			for(int i = 0; i < scatterObjects.Length; i++)
			{
				GameObject scatterObject = (GameObject)Instantiate(scatterObjects[i], transform.position, Random.rotation);
				// The y component is forced upward and z is zeroed, so debris flies up within the
				// x-y plane.
				Vector3 randomVelocity = Random.onUnitSphere;
				randomVelocity.x *= Random.Range(minScatterSpeed.x, maxScatterSpeed.x);
				randomVelocity.y = Mathf.Abs(randomVelocity.y);
				randomVelocity.y *= Random.Range(minScatterSpeed.y, maxScatterSpeed.y);
				randomVelocity.z = 0.0f;
				scatterObject.rigidbody.velocity = randomVelocity;
				
				// Random.value scales the picked size down again, so a piece can end up anywhere
				// from 0 up to maxScatterScale, regardless of minScatterScale.
				float randomScale = Random.value;
				randomScale *= Random.Range(minScatterScale, maxScatterScale);
				scatterObject.transform.localScale = Vector3.one * randomScale;
				scatterObject.rigidbody.angularVelocity = Random.onUnitSphere * Random.Range(minScatterRotation, maxScatterRotation);
			}
		}
		
		gameCamera.SetShake(shakeMagnitude, shakeJitterDuration);
		
		CheckpointRegistry.Instance.DestroyObject(gameObject);
	}
	
	
	private void OnCollisionEnter()
	{
		Die();
	}
	
	
	private void OnTriggerEnter()
	{
		Die();
	}
	
	public override void SaveState()
	{
		checkpointActivated	= activated;
	}
	
	public override void RestoreState()
	{
		activated = checkpointActivated;
	}
}
