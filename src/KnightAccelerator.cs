/*
 * Raises the player's speed multiplier linearly from 1. For example, a rate of 0.5 gives 3 after
 * four seconds.
 */
using UnityEngine;

public class KnightAccelerator : MonoBehaviour
{
	private KnightMotion playerMotion;
	private float speed = 1.0f;
	public float rate;

	private void Start()
	{
		playerMotion = null;
		GameObject player = GameObject.FindWithTag("Player");
		if(player)
		{
			this.playerMotion = player.GetComponent<KnightMotion>();
		}
	}
	
	private void Update()
	{
		// A zero or negative rate leaves the player's speed untouched.
		if(rate > 0.0f && playerMotion)
		{
			speed += Time.deltaTime*rate;
			playerMotion.SetSpeedMultiplier(speed);
		}
	}
}
