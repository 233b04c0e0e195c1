using UnityEngine;

public class ForceRoll : MonoBehaviour
{
	// Use this for initialization
	void Start ()
	{
	
	}
	
	// Update is called once per frame
	void Update ()
	{
	
	}

	/// <summary>
	/// Holds the down key while inside the trigger and releases it on exit.
	/// </summary>
	void OnTriggerStay(Collider other)
	{
		Singleton<InputManager>.Instance.KeyEvent(InputManager.KeyType.Down, InputManager.KeyEventType.Pressed);
	}

	void OnTriggerExit()
	{
		Singleton<InputManager>.Instance.KeyEvent(InputManager.KeyType.Down, InputManager.KeyEventType.Released);
	}
}
