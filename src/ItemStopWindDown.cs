/*
 * Turns off the inventory's wind-down while the matching attack is active (or for as long as the
 * item is active, if no attack is required). Otherwise, and on Shutdown, it puts back the value
 * read at Start.
 */
using UnityEngine;

public class ItemStopWindDown : MonoBehaviour
{
	public bool requireAttack;
	public KnightMotion.AttackType attack;

	KnightMotion motion;
	KnightInventory inventory;
	bool windInitialValue = true;
	
	void Start()
	{
		GameObject player = GameObject.FindWithTag("Player");
		if(player)
		{
			motion = player.GetComponent<KnightMotion>();
			inventory = player.GetComponent<KnightInventory>();
			// This value is read only once, so later changes made elsewhere get overwritten by the
			// restore.
			windInitialValue = inventory.WindDownEnabled;
		}
	}

	void FixedUpdate()
	{
		if(motion != null)
		{
			if(!requireAttack || motion.Attack == attack)
			{
				inventory.WindDownEnabled = false;
			}
			else
			{
				inventory.WindDownEnabled = windInitialValue;
			}
		}
	}
	
	void Shutdown()
	{
		if(motion != null)
			inventory.WindDownEnabled = windInitialValue;
		motion = null;
	}
}
