/*
 * Spawns the coin prefab at this position after a random interval between minTime and maxTime,
 * then starts a new interval. Each coin is flung upward in the XY plane with random spin, and its
 * DieAfterTime lifetime, if it has one, is cut to one second.
 */
using UnityEngine;

public class CoinFountain : MonoBehaviour {

	public GameObject coin;
	public float minTime;
	public float maxTime;
	public Vector3 minScatterSpeed;
	public Vector3 maxScatterSpeed;
	public float minScatterRotation;
	public float maxScatterRotation;

	private float timer = 0;

	// Use this for initialization
	void Start () {
		timer = Time.time + Random.Range(minTime, maxTime);
	}
	
	// Update is called once per frame
	void Update () {	
		if(timer < Time.time) {
			GameObject go = Instantiate(coin, transform.position, Random.rotation) as GameObject;
			
			Vector3 speed = Random.onUnitSphere;
			speed.x *= Random.Range(minScatterSpeed.x, maxScatterSpeed.x);
			// Abs keeps the vertical speed non-negative and z is zeroed, so coins stay in the XY
			// plane; for example, onUnitSphere (0.6,-0.8,0.1) with both range picks equal to 5
			// gives (3,4,0).
			speed.y = Mathf.Abs(speed.y) * Random.Range(minScatterSpeed.y, maxScatterSpeed.y);
			speed.z = 0;
			
			go.rigidbody.velocity = speed;
			go.rigidbody.angularVelocity = Random.onUnitSphere * Random.Range(minScatterRotation, maxScatterRotation);
			
			DieAfterTime die = go.GetComponentInChildren<DieAfterTime>();
			if(die) {
				die.lifeTime = 1;
			}
			
			timer = Time.time + Random.Range(minTime, maxTime);
		}
	}
}
