/*
 * While the player's chosen attack is active (or always, if no attack is required), casts a ray
 * each physics step from the player along its right axis up to distance. It sends Freeze to
 * whatever it hits on the target layer, and shows equipFX while the item is in effect.
 */
using UnityEngine;

public class ItemFreezeEnemies : MonoBehaviour
{
	public float distance;
	public Constants.Layers layer;
	public bool requireAttack;
	public KnightMotion.AttackType attack;
	public GameObject equipFX;
	
	KnightMotion motion;
	
	void Start()
	{
		GameObject player = GameObject.FindWithTag("Player");
		if(player)
		{
			motion = player.GetComponent<KnightMotion>();
		}
		if(requireAttack)
		{
			// Keeps the effect hidden until the required attack first starts.
			equipFX.SetActive(false);
		}
	}

	void FixedUpdate()
	{
		if(motion != null)
		{
			// Solid-to-player layers are in the mask so that walls stop the ray and shield enemies
			// behind them.
			int layerMask = Constants.MakeLayerMask(layer,
			                                        Constants.Layers.SolidToPlayer,
			                                        Constants.Layers.SolidToPlayerOnly,
			                                        Constants.Layers.SolidToPlayerTriggerTouch);
			if(!requireAttack || motion.Attack == attack)
			{
				Vector3 dir = motion.transform.right;
				RaycastHit hit;
				if(Physics.Raycast(motion.transform.position, dir, out hit, distance, layerMask))
				{
					// The first hit may be solid geometry rather than an enemy, so only
					// target-layer hits are frozen.
					if(hit.transform.gameObject.layer == (int)layer)
					{
						hit.transform.gameObject.SendMessage("Freeze", null, SendMessageOptions.DontRequireReceiver);
					}
				}
				equipFX.SetActive(true);
			}
			else
			{
				equipFX.SetActive(false);
			}
		}
	}

	void Shutdown()
	{
		motion = null;
	}
}
