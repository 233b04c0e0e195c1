/*
 * A trigger that moves the player onto another depth lane when the player's layer enters it. It
 * spawns an effect at the trigger, picks an away or towards sound and player effect from the
 * trigger's own z, can turn the player around, sets the player's z to the chosen lane and then
 * removes itself through the checkpoint registry.
 */
using UnityEngine;

public class WarpToDifferentZ : MonoBehaviour
{
	public int warpToLane;
	public GameObject playerEffectAway;
	public GameObject playerEffectTowards;
	public GameObject effect;
	public bool flipDirection;
	public AudioSet warpingSFX;
	public AudioSet warpForwardSFX;
	/// <summary>
	/// Found by tag in Start; all later moves act on this object, not on the collider that entered.
	/// </summary>
	private GameObject player;

	private void Start()
	{
		player = GameObject.FindWithTag("Player");
	}

	private void OnTriggerEnter(Collider other)
	{
		// Only colliders on the Player layer set it off.
		if (other.gameObject.layer != (int)Constants.Layers.Player)
		{
			return;
		}
		if (effect != null)
		{
			UnityEngine.Object.Instantiate(effect, transform.position, transform.rotation);
		}
		// The away pair is used when the trigger sits near z 0, or near z 12 while it warps to
		// lane 2; every other case uses the towards pair.
		if (transform.position.z >= -1f && transform.position.z <= 1f || (transform.position.z >= 11f && transform.position.z <= 13f && warpToLane == 2))
		{
			warpingSFX.Play();
			UnityEngine.Object.Instantiate(playerEffectAway, other.transform.position, transform.rotation);
		}
		else
		{
			warpForwardSFX.Play();
			UnityEngine.Object.Instantiate(playerEffectTowards, other.transform.position, transform.rotation);
		}
		if (flipDirection)
		{
			Quaternion rotation = Quaternion.identity;
			// Yaw within 1° of 0° (either side of 360°) becomes 180°, and any other yaw becomes 0°.
			float y = ((Mathf.Repeat(player.transform.rotation.eulerAngles.y + 1f, 360f) > 2f) ? 0f : 180f);
			rotation.eulerAngles = new Vector3(player.transform.rotation.eulerAngles.x, y, player.transform.rotation.eulerAngles.z);
			player.transform.rotation = rotation;
			// Only x velocity is negated, so the player keeps vertical and depth speed but runs
			// the other way.
			player.rigidbody.velocity = new Vector3(0f - player.rigidbody.velocity.x, player.rigidbody.velocity.y, player.rigidbody.velocity.z);
		}
		// Lanes 0, 1 and 2 map to z 0, 12 and 24; any other value leaves the position unchanged.
		switch (warpToLane)
		{
		case 0:
			player.transform.position = new Vector3(player.transform.position.x, player.transform.position.y, 0f);
			break;
		case 1:
			player.transform.position = new Vector3(player.transform.position.x, player.transform.position.y, 12f);
			break;
		case 2:
			player.transform.position = new Vector3(player.transform.position.x, player.transform.position.y, 24f);
			break;
		}
		Singleton<CheckpointRegistry>.Instance.DestroyObject(gameObject);
	}
}
