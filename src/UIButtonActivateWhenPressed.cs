/*
 * Hides target at start, then shows it while pressed and hides it on release; a false state
 * reverses this.
 */
using UnityEngine;

public class UIButtonActivateWhenPressed : MonoBehaviour 
{
	public GameObject	target		= null;
	public bool			state		= true;

	void Start()
	{
		if (target != null) NGUITools.SetActive(target, false);
	}

	void OnPress(bool isPressed)
	{
		if (target != null) NGUITools.SetActive(target, (isPressed) ? state : !state);
	}
}
