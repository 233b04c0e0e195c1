using UnityEngine;

public class MovingBarrelTrigger : MonoBehaviour {
	
	
	public MovingBarrel[] barrel;
	
	void OnTriggerEnter(Collider obj)
	{
		// Only colliders on the Player layer start the barrels.
		if(obj.gameObject.layer == (int)Constants.Layers.Player)
		{
			for(int i=0;i<barrel.Length;i++)
			{
				barrel[i].TurnOn();
			}
		}
	}
}
