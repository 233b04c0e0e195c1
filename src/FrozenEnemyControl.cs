/*
 * Destroys a frozen enemy, and its optional parent, through the checkpoint registry once the
 * player comes within triggerDistance. Before that it spawns an effect, plays a sound and launches
 * each scatter object with a random velocity, spin and scale. Start must find an object tagged
 * "Player" before Update runs.
 */
using UnityEngine;

using System;

public class FrozenEnemyControl : MonoBehaviour 
{
	public float triggerDistance;
	
	public GameObject[] scatterObjects;

	public Vector2 minScatterSpeed;
	public Vector2 maxScatterSpeed;

	public float minScatterScale;
	public float maxScatterScale;

	public float minScatterRotation;
	public float maxScatterRotation;

	public AudioSet explodeSFX;
	public GameObject effect;
	
	private GameObject player;

	private GameObject parent;

	public void Start() 
	{		
		player = GameObject.FindWithTag("Player");
	}

	public void SetParent(GameObject go)
	{
		parent = go;
	}
	
	public void Update() 
	{
		// Squared lengths are compared to skip a square root: a triggerDistance of 3 fires inside
		// 9 squared units.
		if((player.transform.position - transform.position).sqrMagnitude < triggerDistance * triggerDistance)
		{			
			Launch();
			Singleton<CheckpointRegistry>.Instance.DestroyObject(gameObject);

			if(parent != null)
			{
				Singleton<CheckpointRegistry>.Instance.DestroyObject(parent);
			}

		}
	}
	
	public void Launch() 
	{
		if(effect)
		{
			GameObject.Instantiate(effect, transform.position, Quaternion.identity);
		}

		explodeSFX.Play();
		
		for(int i = 0; i < scatterObjects.Length; i++) 
		{
			// Each scatter object spawns at the enemy's position with a random rotation.
			GameObject go = (GameObject) GameObject.Instantiate(scatterObjects[i], transform.position, UnityEngine.Random.rotation);

			Vector3 randomForce = UnityEngine.Random.onUnitSphere;
			
			randomForce.x *= UnityEngine.Random.Range(minScatterSpeed.x, maxScatterSpeed.x);
			// Abs forces the vertical speed upward, while x keeps its random sign; zeroing z keeps
			// the pieces moving in the XY plane.
			randomForce.y = Mathf.Abs(randomForce.y) * UnityEngine.Random.Range(minScatterSpeed.y, maxScatterSpeed.y);
			randomForce.z = 0;
					
			go.rigidbody.velocity = randomForce;
			
			float randomScale = UnityEngine.Random.Range(minScatterScale, maxScatterScale);
			
			go.transform.localScale = Vector3.one * randomScale;

			// The spin axis is random and its speed falls between minScatterRotation and
			// maxScatterRotation.
			go.rigidbody.angularVelocity = UnityEngine.Random.onUnitSphere * UnityEngine.Random.Range(minScatterRotation, maxScatterRotation);
		}
		
	}	
}
