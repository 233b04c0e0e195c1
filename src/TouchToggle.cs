/*
 * On TouchUp, sends ToggleOnOff to target and every child; receivers optional.
 */
using UnityEngine;

public class TouchToggle : MonoBehaviour {
	
	public GameObject target;
	
	void Start () {
	}
	
	void Update () {
	}
	
	
	void TouchUp()
	{
		target.BroadcastMessage("ToggleOnOff",null,SendMessageOptions.DontRequireReceiver);
	}
}
