/*
 * Grants tournament lives when the completed-objective count reaches configured tiers. Awake
 * subscribes to config changes and applies the config once. CheckForReward grants at most one
 * unclaimed tier per call and shows a dialog. The dialog's accept button calls CheckForReward
 * again, so several reached tiers are handed out one dialog at a time before the dismissal
 * callback runs.
 */
using UnityEngine;
using System;

public class RewardManager : MonoBehaviour {

	public GameObject gotRewardDialogPrefab;

	// overridden from the config
	private int[] rewardTiers = new int[]{20, 50, 100, 150};
	private int rewardAmountQuests = 5;
		
	void Awake()
	{
		Singleton<ConfigManager>.Instance.ConfigChangedEvent += ConfigChanged;
		
		ConfigChanged();
	}
	
	public bool CheckForReward(System.Action dialogDismissedCallback)
	{
		bool dialogShown = false;
		
		int numObjectivesComplete = Singleton<ObjectivesManager>.Instance.ObjectivesComplete;
		
		for (int i=0;i<rewardTiers.Length;i++)
		{
			if (numObjectivesComplete >= rewardTiers[i])
			{
				// if we haven't already gotten this reward, give tournament passes
				if (!Singleton<InventoryManager>.Instance.GetEventString("QUEST_REWARD_" + i))
				{
					Singleton<InventoryManager>.Instance.SetEventString("QUEST_REWARD_" + i, true);
					
					Singleton<InventoryManager>.Instance.BuyTournamentLives(rewardAmountQuests, 0);
					
					dialogShown = true;
					
					ShowReward(dialogDismissedCallback, rewardAmountQuests);
					
					return dialogShown;
				}
				
			}
			
		}
		
		return dialogShown;
	}
	
	private void ShowReward(System.Action dialogDismissedCallback, int rewardAmount)
	{
		GameObject winDialogObj = Singleton<UIManager>.Instance.SpawnPrefab(gotRewardDialogPrefab);
		UIDailyRewardConfirmationBox winDialog = winDialogObj.GetComponent<UIDailyRewardConfirmationBox>();
		if (winDialog != null)
		{
			// Any value other than 0 goes straight to the tournament and does not call
			// dialogDismissedCallback.
			winDialog.SetUp("YouGotTournamentLives", "AcceptButton", "PlayTournamentNow", "Reward", (acceptValue) => 
			{
				// accept
				if (acceptValue == 0)
				{
					if (!CheckForReward(dialogDismissedCallback))
					{
						if (dialogDismissedCallback != null)
						{
							dialogDismissedCallback();
						}
					}
				}
				// play now
				else
				{
					Singleton<GameProgression>.Instance.GoToTournament();
				}
			});
		}
		
		// "#,#" groups thousands, e.g. 1500 gives "x1,500".
		winDialog.SetAmountLabel("x" + rewardAmount.ToString("#,#"));
		
		Singleton<WindowManager>.Instance.ShowDialog(winDialog);
	}
	
	private void ConfigChanged()
	{
		for (int i=0;i<rewardTiers.Length;i++)
		{
			// Reads "progression.tournament.rewardTier0" to "rewardTier3"; each key keeps its
			// current value when the config has none.
			rewardTiers[i] = Singleton<ConfigManager>.Instance.GetValue("progression.tournament.rewardTier"+i, rewardTiers[i]);
		}
		
		rewardAmountQuests = Singleton<ConfigManager>.Instance.GetValue("progression.tournament.rewardAmountQuests", rewardAmountQuests);
	}
}
