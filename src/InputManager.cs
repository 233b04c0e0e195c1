/*
 * Keeps one status per logical key in one array. Input sources write it through KeyEvent and
 * gameplay reads it through the query methods. Triggered and Pressed both count as held.
 * EatTriggered turns Triggered into Pressed so that a press is used only once; otherwise Triggered
 * stays until another KeyEvent replaces it. NextFrame only turns ReleaseTriggered into Released.
 * Awake sets every key to None.
 */
using System;
using UnityEngine;


///
/// <summary>
/// 입력에 관한 정보를 가진다. 
/// </summary>
/// 
/// * KeyEventType == Triggered
/// 		GetTriggered = true, GetPressed=true
/// * KeyEventType == Pressed
/// 		GetPressed = true
/// * KeyEventType == Released
/// * KeyEventType == ReleaseTriggered
/// * KeyEventType == None
public class InputManager : Singleton<InputManager>
{
	public enum KeyType {
		Button1, Button2, Left, Right, Up, Down, Pause, Back,
		Menu1, Menu2, Menu3, Menu4, Menu5,
		Link1, Link2, Link3, Link4, Link5,
		// The actions' logical names share the slots that TouchController, ForceRoll and SwipeInput write.
		LogicalJump = Button1, LogicalSword = Button2, LogicalShieldUp = Up, LogicalSlide = Down, LogicalMenuPause = Pause,
		LogicalMenuLogin = Button1, LogicalMenuBack = Back, LogicalMenuLeftHorz = Left, LogicalMenuRightHorz = Right
	}
		
	/// <summary>
	/// Counts every declared name, aliases included: 18 distinct slots plus 9 aliases give 27,
	/// which is the size of keyStatus.
	/// </summary>
	public static readonly int KeyTypeCount = Enum.GetValues(typeof(KeyType)).Length;
	
	public enum KeyEventType {
		Triggered, Pressed, Released, ReleaseTriggered, None,
	}
	
	public void Awake()
	{
		Reset();
	}

	public KeyEventType GetKeyStatus(KeyType action)
	{
		return keyStatus[(int)action];
	}

	public bool GetTriggered (KeyType action)
	{
		return keyStatus[(int)action] == KeyEventType.Triggered;
	}
	
	public bool GetPressed (KeyType action)
	{
		return keyStatus[(int)action] == KeyEventType.Triggered || keyStatus[(int)action] == KeyEventType.Pressed;
	}
	
	public void EatTriggered(KeyType action)
	{
		if(GetTriggered(action)) {
			KeyEvent(action, KeyEventType.Pressed); 	// change key status
		}
	}
	
	public bool GetReleaseTriggered (KeyType action) 
	{
		return keyStatus[(int)action] == KeyEventType.ReleaseTriggered;
	}
	
	public bool AnyKeyPressed()
	{
		bool result = false;
		for(int i = 0; i < keyStatus.Length; i++) {
			if(keyStatus[i] == KeyEventType.Triggered || keyStatus[i] == KeyEventType.Pressed) {
				result = true;
				break;
			}
		}
		return result;
	}
	
	public void KeyEvent(KeyType key, KeyEventType type)
	{
		// None is ignored rather than stored, so only Reset can put a key back to None.
		if (type != KeyEventType.None)
			keyStatus[(int)key] = type;
	}
	
	public void NextFrame()
	{
		for (int i = 0; i < KeyTypeCount; i++) {
			if(keyStatus[i] == KeyEventType.ReleaseTriggered) {
				keyStatus[i] = KeyEventType.Released; 
			}
		}
	}
	
	public void Reset()
	{
		for (int i = 0; i < KeyTypeCount; i++) {
			keyStatus[i] = KeyEventType.None;
		}
	}
	
	
	private class TouchRecord 
	{
		public Vector3 position;
		public KeyEventType type;
		
		public TouchRecord ()
		{
			type = KeyEventType.Released;
		}
	}
	
	
	private KeyEventType[] keyStatus = new KeyEventType[KeyTypeCount];
}
