using UnityEngine;

public class GUIRelativePositioner : MonoBehaviour
{
	// Use this for initialization
	void Awake ()
	{
		GameObjectUtil.ResizeGUIObjects(this.gameObject);
	}
}
