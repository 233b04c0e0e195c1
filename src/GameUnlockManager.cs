/*
 * Runs a timed special offer and the unlock of the full game. The offer's start time and duration
 * are stored through InventoryManager, and the remaining time is worked out from them against
 * Utils.TimeSinceEpoch. Awake subscribes to config changes and starts VerifyUnlocks. VerifyUnlocks
 * waits for the backend's first sync and unlocks the game if any of four unlock SKUs has been
 * purchased. UnlockFullGame grants items, lives and notes, saves, and logs whether the offer was
 * still running. ShowLastChanceMessage shows a dialog once after the offer has expired.
 */
using UnityEngine;
using System.Collections;

public class GameUnlockManager : Singleton<GameUnlockManager> {
	static readonly int OFFER_LENGTH = 1800; // 30 minutes
	static readonly int UNLOCK_GAME_NOTE_AWARD = 1000;
	static readonly int UNLOCK_GAME_TOURNAMENT_LIVES_AWARD = 15;

	/// <summary>
	/// Start at the constants and may be overwritten by ConfigChanged.
	/// </summary>
	int offerLength = OFFER_LENGTH;
	int unlockGameNoteAward = UNLOCK_GAME_NOTE_AWARD;
	int unlockGameTournamentLivesAward = UNLOCK_GAME_TOURNAMENT_LIVES_AWARD;

	public GameObject lastChanceDialogPrefab;

	public int UnlockGameNoteAward {
		get {
			return unlockGameNoteAward;
		}
	}

	public int UnlockGameTournamentLivesAward {
		get {
			return unlockGameTournamentLivesAward;
		}
	}

	/// <summary>
	/// A start time of 0 means the offer timer has never been started.
	/// </summary>
	public bool TimerStarted() {
		return (Singleton<InventoryManager>.Instance.GetOfferTimeStart() > 0);
	}

	/// <summary>
	/// Negative once the offer has expired: a start of 1000, a duration of 1800 and a current time
	/// of 2500 give 300, while a current time of 3000 gives -200.
	/// </summary>
	public long GetRemainingOfferTime() {
		long currentTime = Utils.TimeSinceEpoch();
		long endTime = Singleton<InventoryManager>.Instance.GetOfferTimeStart() + Singleton<InventoryManager>.Instance.GetOfferTimeDuration();
		return endTime - currentTime;

	}

	/// <summary>
	/// Calling this again restarts the offer from now.
	/// </summary>
	public void SetStartingOfferTime() {
		Singleton<InventoryManager>.Instance.SetOfferTimeStart(Utils.TimeSinceEpoch());
		Singleton<InventoryManager>.Instance.SetOfferTimeDuration(offerLength);
	}

	public void UnlockFullGame() {
		Singleton<InventoryManager>.Instance.UnlockFullGame();
		Singleton<InventoryManager>.Instance.BuyItem("weapon_goldblack", 0);
		Singleton<InventoryManager>.Instance.BuyItem("shield_goldblack", 0);
		Singleton<InventoryManager>.Instance.BuyItem("helm_goldblack", 0);
		Singleton<InventoryManager>.Instance.BuyItem("body_goldblack", 0);
		Singleton<InventoryManager>.Instance.BuyTournamentLives(unlockGameTournamentLivesAward, 0);
		Singleton<InventoryManager>.Instance.AddNotes(unlockGameNoteAward);
		Singleton<InventoryManager>.Instance.Save();
		// Reads the time after the grants; if the timer never started, the result is negative and
		// the unlock is logged as full price.
		if(GetRemainingOfferTime() > 0) {
			Analytics.LogEvent(Analytics.Event.UnlockedSpecialOffer);
			Analytics.LogEventWithValue(Analytics.Event.SpecialOfferTimeRemaining, (float)GetRemainingOfferTime());
			Analytics.TestGoalReached(Analytics.Goal.PlayerUsedSpecialOffer);
		}
		else {
			Analytics.LogEvent(Analytics.Event.UnlockedGame);
			Analytics.TestGoalReached(Analytics.Goal.PlayerUnlockedGameAtFullPrice);
		}
	}

	/// <summary>
	/// Works only after the unlock, and unequips everything first so that the gold-black set plus
	/// the blue trail replaces the current outfit.
	/// </summary>
	public void EquipAwardedEquipment() {
		if(Singleton<InventoryManager>.Instance.GetUnlockedFullGame()) {
			Singleton<InventoryManager>.Instance.UnequipEverything();
			Singleton<InventoryManager>.Instance.SetEquipped("weapon_goldblack", true);
			Singleton<InventoryManager>.Instance.SetEquipped("shield_goldblack", true);
			Singleton<InventoryManager>.Instance.SetEquipped("helm_goldblack", true);
			Singleton<InventoryManager>.Instance.SetEquipped("body_goldblack", true);
			Singleton<InventoryManager>.Instance.SetEquipped("trail_blue", true);
		}
	}

	public void TransactionsRestored() {
		StartCoroutine(VerifyUnlocks());
	}

	public bool ShowLastChanceMessage(System.Action completeCallback) {
		bool shown = false;
		// Every condition must hold: the offer has expired, the dialog was not shown before, the
		// game is not unlocked, no unlock SKU was bought and billing is available. When false is
		// returned, the caller continues without waiting for completeCallback.
		if(TimerStarted() && GetRemainingOfferTime() < 0
		  && !Singleton<InventoryManager>.Instance.GetEvent(InventoryManager.SpecialEvents.PUSH_LAST_CHANCE_UNLOCK)
		  && !Singleton<InventoryManager>.Instance.GetUnlockedFullGame()
		  && !VerifyUnlockPurchases() 
		  && Singleton<BillingManager>.Instance.BillingAvailable) {
			GameObject dialog = Singleton<UIManager>.Instance.SpawnPrefab(lastChanceDialogPrefab);
			UIUnlockLastChanceScreen uiDialog = dialog.GetComponent<UIUnlockLastChanceScreen>();
			Logger.Assert(uiDialog != null, "Trying to spawn a dialog that doesn't have a UIConfirmationBox in its root! (" + lastChanceDialogPrefab.name + ")");
			if(uiDialog != null) {
				// Marks the dialog as shown whatever acceptValue the dialog reports.
				uiDialog.Setup((int acceptValue) => {
					Singleton<InventoryManager>.Instance.SetEvent(InventoryManager.SpecialEvents.PUSH_LAST_CHANCE_UNLOCK, true);
					if(completeCallback != null) completeCallback();
				});
				Singleton<WindowManager>.Instance.ShowDialog(uiDialog);
				shown = true;
			}
		}
		return shown;
	}

	void Awake() {
		Singleton<ConfigManager>.Instance.ConfigChangedEvent += ConfigChanged;
		StartCoroutine(VerifyUnlocks());
	}
	
	/// <summary>
	/// True if any one of the four unlock SKUs has been purchased.
	/// </summary>
	bool VerifyUnlockPurchases() {
		bool unlocked = false;
		if(Singleton<PurchaseManager>.Instance.GetPurchased(PurchaseManager.SKUType.SpecialOfferUnlock) ||
		   Singleton<PurchaseManager>.Instance.GetPurchased(PurchaseManager.SKUType.BookUnlock) ||
		   Singleton<PurchaseManager>.Instance.GetPurchased(PurchaseManager.SKUType.SpecialOfferUnlockAlt) ||
		   Singleton<PurchaseManager>.Instance.GetPurchased(PurchaseManager.SKUType.BookUnlockAlt)) {
			unlocked = true;
		}
		return unlocked;
	}

	IEnumerator VerifyUnlocks() {
		// Waits for the backend's first state sync before purchase state is read.
		yield return StartCoroutine(Singleton<BackendInterface>.Instance.WaitForFirstStateSync());
		
		if(!Singleton<InventoryManager>.Instance.GetUnlockedFullGame() && VerifyUnlockPurchases()) {
			UnlockFullGame();
		}
	}

	/// <summary>
	/// The offer can be lengthened but not shortened. With 1800 saved, a config value of 3600 is
	/// adopted and saved, while 900 leaves both the field and the saved value alone. When nothing
	/// is saved yet, only the field changes and is used by the next SetStartingOfferTime.
	/// </summary>
	void ConfigChanged() {
		int configOfferLength = Singleton<ConfigManager>.Instance.GetValue("progression.specialOfferDuration", offerLength);
		int savedOfferLength = Singleton<InventoryManager>.Instance.GetOfferTimeDuration();
		if(savedOfferLength == 0) {
			offerLength = configOfferLength;
		}
		else if(configOfferLength > savedOfferLength) {
			offerLength = configOfferLength;
			Singleton<InventoryManager>.Instance.SetOfferTimeDuration(offerLength);
		}
		
		unlockGameTournamentLivesAward = Singleton<ConfigManager>.Instance.GetValue("unlockGame.tournamentAward", unlockGameTournamentLivesAward);
		unlockGameNoteAward = Singleton<ConfigManager>.Instance.GetValue("unlockGame.noteAward", unlockGameNoteAward);
	}
}
