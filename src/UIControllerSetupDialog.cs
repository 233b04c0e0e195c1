using UnityEngine;
using System;
using System.Collections.Generic;

#region Using NGUI

#endregion

/// <summary>
/// Assigns controller keys to actions one at a time. A key already used by another action is
/// refused.
/// </summary>
public class UIControllerSetupDialog : UIDialogBox 
{
	public AudioSet				confirmSFX				= null; //!< Play when a key is properly set
	public AudioSet				conflictSFX				= null; //!< Play when a key is not properly set
	private Dictionary<InventoryManager.ConfigurableKey, ControllerKeySetupButton>	keyButtonMap = new Dictionary<InventoryManager.ConfigurableKey, ControllerKeySetupButton>();	//!< key to button mapping
	private InventoryManager.ConfigurableKey currentlyListeningKey;
	private bool currentlyListening;

	public void RegisterButton(ControllerKeySetupButton button, InventoryManager.ConfigurableKey key)
	{
		keyButtonMap[key] = button;
	}

	/// <summary>
	/// Pressing the button being listened to cancels listening. Pressing a different one moves
	/// listening to that key.
	/// </summary>
	public void ListenForKey(InventoryManager.ConfigurableKey key)
	{
		if (currentlyListening)
		{
			keyButtonMap[currentlyListeningKey].Finished();
			
			// pressing the button that's currently listening means we cancel listening entirely 
			if (currentlyListeningKey == key)
			{
				currentlyListening = false;
			}
			else
			{
				currentlyListeningKey = key;
			}
		}
		else
		{
			currentlyListeningKey = key;
			currentlyListening = true;
		}
	}

	/// <summary>
	/// Value 0 clears every mapping to null. Other values do nothing here and do not close the
	/// dialog.
	/// </summary>
	public override void Accept (int value)
	{
		if (value == 0)
		{
			// reset all keys!
			string[] names = Enum.GetNames(typeof(InventoryManager.ConfigurableKey));
			// The cast assumes ConfigurableKey values run 0 to count-1.
			for(int i=0; i<names.Length; ++i)
			{
				Singleton<InventoryManager>.Instance.SetControllerMapping((InventoryManager.ConfigurableKey)i, null);
			}
		}
	}

	/// <summary>
	/// The captured key is compared with every other action. Any match marks both buttons and
	/// leaves the mapping unchanged. Listening stops either way.
	/// </summary>
	void Update()
	{
		if (currentlyListening)
		{
			string key = ListenForKeys();

			if (key != null)
			{
				bool conflict = false;

				// conflicts possible here
				string[] names = Enum.GetNames(typeof(InventoryManager.ConfigurableKey));
				for(int i=0; i<names.Length; ++i)
				{
					InventoryManager.ConfigurableKey keyEnum = (InventoryManager.ConfigurableKey)i;
					if(keyEnum != currentlyListeningKey)
					{
						// if conflict - set conflict state
						if(key.Equals(Singleton<InventoryManager>.Instance.GetControllerMapping(keyEnum)))
						{
							conflict = true;
							keyButtonMap[keyEnum].Conflict();
						}
						else
						{
							// if no conflict - we should set this button back to ready state
							keyButtonMap[keyEnum].Finished();
						}
					}
				}

				if (conflict)
				{
					// leave the threatening key as is and play classic ypogeti jingle
					keyButtonMap[currentlyListeningKey].Conflict();
					
					conflictSFX.Play();
				}
				else
				{
					// successful change
					// no conflict - set new key value, play classic jingle
					Singleton<InventoryManager>.Instance.SetControllerMapping(currentlyListeningKey, key);
					keyButtonMap[currentlyListeningKey].Finished();
					
					confirmSFX.Play();
				}
				
				currentlyListening = false;
			}
		}
	}
	
	/// <summary>
	/// Joystick buttons 0 to 19 are checked first, then the arrow keys. Any other key returns null,
	/// so listening continues.
	/// </summary>
	string ListenForKeys()
	{
		string key = null;
		
		if (Input.anyKeyDown) 
		{
		    for (int i = 0; i < 20; i++) 
		    {
		        if (Input.GetKeyDown("joystick button " + i)) 
		        {
		            key = "joystick button " + i;
		            break;
		        }
		    }

		    if (key == null)
		    {
		        if (Input.GetKeyDown("up")) 
		        {
		            key = "up";
		        }
		        else if (Input.GetKeyDown("down"))
		        {
		            key = "down";
		        }
		        else if (Input.GetKeyDown("left"))
		        {
		            key = "left";
		        }
		        else if (Input.GetKeyDown("right"))
		        {
		            key = "right";
		        }
		    }
		}

		if (key != null)
		{
			Logger.Log("Key: " + key);
		}
		
		return key;
	}	
}
