/*
 * Turns earned points reported by PlatformTools into notes in the inventory, then shows a
 * confirmation dialog built from a prefab. The method returns true whenever points were credited,
 * even if the dialog could not be set up.
 */
using UnityEngine;
using System;

public class FreeOffersManager : MonoBehaviour 
{
	#region OTHER_VARIABLES
	public GameObject earnedFreeCoinsDialogPrefab;
	#endregion
	
	public bool CheckForEarnedCoins(Action dialogDismissedCallback, bool showStoreButton)
	{
		// first check if the player has any coins.
		bool didEarnCoins = false;
		int coinsEarned = PlatformTools.Instance.GetEarnedPoints();
		
		if (coinsEarned > 0)
		{
			didEarnCoins = true;
			Singleton<InventoryManager>.Instance.AddNotes(coinsEarned);
			// The points are cleared right after being added to the inventory.
			PlatformTools.Instance.ClearEarnedPoints();
			
			GameObject newDialog = Singleton<UIManager>.Instance.SpawnPrefab(earnedFreeCoinsDialogPrefab);
			UIEarnedCoinsConfirmationBox confirmBox = newDialog.GetComponent<UIEarnedCoinsConfirmationBox>();
			Logger.Assert(confirmBox != null, "Trying to spawn a dialog that doesn't have a UIEarnedCoinsConfirmationBox in its root! (" + earnedFreeCoinsDialogPrefab.name + ")");
			if (confirmBox != null)
			{
				string alternateButtonLabelKey = showStoreButton ? "YouGotFreeCoinsStore" : null;
				// An accept value of 1 goes to the store; any other value calls
				// dialogDismissedCallback when one was given.
				confirmBox.SetUp("YouGotFreeCoins", "YouGotFreeCoinsOK", alternateButtonLabelKey, "YouGotFreeCoinsTitle", (int acceptValue) => {
					
					if (acceptValue == 1)
					{
						Singleton<GameProgression>.Instance.GoToStore();
					}
					else if (dialogDismissedCallback != null)
					{
						dialogDismissedCallback();
					}		
				});
				
				// The "#,#" format adds group separators: 1234 becomes "x1,234" under a culture
				// that uses commas.
				confirmBox.SetAmountLabel("x" + coinsEarned.ToString("#,#"));
				
				Singleton<WindowManager>.Instance.ShowDialog(confirmBox);
			}
		}
		
		return didEarnCoins;
	}
}
