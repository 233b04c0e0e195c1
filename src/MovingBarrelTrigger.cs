using UnityEngine;

public class MovingBarrelTrigger : MonoBehaviour {
	
	
	public MovingBarrel[] barrel;
	
	void OnTriggerEnter(Collider obj)
	{
		// Only colliders on layer 10 start the barrels.
		if(obj.gameObject.layer == 10)
		{
			for(int i=0;i<barrel.Length;i++)
			{
				barrel[i].TurnOn();
			}
		}
	}
}
