/*
 * Tests the full-game unlock flow on a started store scene: the timed special offer on the menu
 * box and the unlock screen, its expiry into the regular price, unpaid and paid purchases, the
 * last-chance dialog, a purchase made before install, and the debug buttons. A click on a purchase
 * button only logs a failure unless the test first marks the product paid with
 * Unibiller.MarkPaidForTest. Each test begins with StoreScenes.StartGame and reaches the shared
 * state through the Singleton instances.
 */
using System;
using UnityEngine;
using Xunit;

public class UnlockTests {
	/// <summary>
	/// Completing HeadScratcher with only the CompleteLevel objective leaves CloudHopper locked,
	/// and the tests check that only a paid unlock opens it.
	/// </summary>
	static void CompleteLastFreeLevel() {
		Singleton<GameProgression>.Instance.CompleteLevel("HeadScratcher", new[] { ObjectivesManager.ObjectiveType.CompleteLevel });
	}

	/// <summary>
	/// The prefab must be assigned before the dialog is requested, and one frame is run so the
	/// screen exists before FindObjectOfType looks for it.
	/// </summary>
	static UIUnlockFullGameScreen ShowUnlockScreen(Action onComplete) {
		Singleton<UIManager>.Instance.unlockFullGamePrefab = StoreScenes.UnlockScreenPrefab();
		Singleton<UIManager>.Instance.ShowGameUnlockDialog(onComplete);
		EngineHost.RunFrame();
		return UnityEngine.Object.FindObjectOfType<UIUnlockFullGameScreen>();
	}

	/// <summary>
	/// The box is built inactive and all its labels are wired before SetActive(true), so its fields
	/// are set before the component becomes active.
	/// </summary>
	static UIUnlockGameBox MenuBox() {
		GameObject menu = new GameObject("UnlockBox");
		menu.SetActive(false);
		UIUnlockGameBox box = menu.AddComponent<UIUnlockGameBox>();
		box.unlockFullGameObject = Host.Child(menu, "Offer");
		box.countdownTimerLabel = StoreScenes.Label(box.unlockFullGameObject, "Countdown");
		box.percentOffLabel = StoreScenes.Label(box.unlockFullGameObject, "PercentOff");
		box.titleLabel = StoreScenes.Label(box.unlockFullGameObject, "Title");
		box.specialOfferObjects = new[] { Host.Child(box.unlockFullGameObject, "Special") };
		menu.SetActive(true);
		return box;
	}

	[Fact]
	public void OfferCountsDownExpiresAndAnUnpaidUnlockKeepsTheLevelsAfterTheLastFreeOneLocked() {
		StoreScenes.StartGame();
		var log = Host.CaptureLog();
		InventoryManager inventory = Singleton<InventoryManager>.Instance;
		CompleteLastFreeLevel();
		Assert.True(Singleton<MasterOfUnlocking>.Instance.GetLocked("CloudHopper"));

		UIUnlockGameBox box = MenuBox();
		// Before SetStartingOfferTime there is no offer, so the offer part stays hidden; just over
		// a second of frames is run each time to let the box update.
		EngineHost.RunSeconds(1.1f);
		Assert.False(box.unlockFullGameObject.activeSelf);
		Singleton<GameUnlockManager>.Instance.SetStartingOfferTime();
		EngineHost.RunSeconds(1.1f);
		Assert.True(box.unlockFullGameObject.activeSelf);
		// The offer lasts 30 minutes: right after it starts the label reads 0:30:00, or 0:29:5x
		// once a few seconds have passed.
		Assert.Matches("^0:(30:00|29:5[0-9])$", box.countdownTimerLabel.text);
		Assert.Equal("UnlockBooksTitle", box.titleLabel.text);

		UIUnlockFullGameScreen screen = ShowUnlockScreen(null);
		Assert.Equal("$0.99", screen.currentPriceLabel.text);
		// The 67% is the saving of 0.99 against 2.99: 2.00 / 2.99 is about 0.669, which rounds to
		// 67.
		Assert.Equal("67% OFF", screen.percentOffLabel.text);
		Assert.Equal("$2.99", screen.fullPriceLabel.text);
		Assert.Matches("^0:(30:00|29:5[0-9])$", screen.countdownTimerLabel.text);
		StoreScenes.Click(StoreScenes.ButtonOf(screen, 0));
		Assert.Contains("Purchase failed: unlock_special_offer", log.ToString());

		// Half an hour later the special offer has run out: the regular price is offered.
		inventory.SetOfferTimeStart(Utils.TimeSinceEpoch() - 1801);
		EngineHost.RunSeconds(1.1f);
		Assert.True(inventory.GetEvent(InventoryManager.SpecialEvents.SPECIAL_OFFER_EXPIRED));
		EngineHost.RunSeconds(1.1f);
		Assert.Equal("UnlockBooksTitleAlt", box.titleLabel.text);
		Assert.Equal("$2.99", screen.currentPriceLabel.text);
		Assert.False(screen.specialOfferObjects[0].activeSelf);
		StoreScenes.Click(StoreScenes.ButtonOf(screen, 0));
		Assert.Contains("Purchase failed: unlock_book", log.ToString());

		// Both failed purchases leave the game locked and the unlock screen still on top.
		Assert.False(inventory.GetUnlockedFullGame());
		Assert.True(Singleton<MasterOfUnlocking>.Instance.GetLocked("CloudHopper"));
		Assert.True(Singleton<WindowManager>.Instance.IsDialogTop(screen));
		Assert.Empty(EngineHost.Errors);
	}

	[Fact]
	public void AnUnlockTheTestPaidForGrantsTheRewardsOpensTheLevelsAndEquipLaterLetsLevelSelectGoOn() {
		StoreScenes.StartGame();
		InventoryManager inventory = Singleton<InventoryManager>.Instance;
		CompleteLastFreeLevel();
		GameObject menuObj = new GameObject("MainMenu");
		UIMainMenu menu = menuObj.AddComponent<UIMainMenu>();
		menu.showWhenLocked = new[] { Host.Child(menuObj, "UnlockButton") };
		EngineHost.RunFrame();
		Assert.True(menu.showWhenLocked[0].activeSelf);
		Singleton<GameUnlockManager>.Instance.SetStartingOfferTime();
		int lives = inventory.GetTournamentLives();

		// Marking the special-offer product paid before the click makes the purchase succeed. It
		// then grants 1000 coins, 15 tournament lives and the goldblack weapon and body, opens
		// CloudHopper and hides the menu's unlock button.
		Unibiller.MarkPaidForTest("unlock_special_offer");
		int completed = 0;
		UIUnlockFullGameScreen screen = ShowUnlockScreen(() => completed++);
		StoreScenes.Click(StoreScenes.ButtonOf(screen, 0));
		Assert.True(inventory.GetUnlockedFullGame());
		Assert.Equal(1000, inventory.GetWallet());
		Assert.Equal(lives + 15, inventory.GetTournamentLives());
		Assert.True(inventory.GetOwned("weapon_goldblack") && inventory.GetOwned("body_goldblack"));
		Assert.False(Singleton<MasterOfUnlocking>.Instance.GetLocked("CloudHopper"));
		Assert.False(menu.showWhenLocked[0].activeSelf);

		// "Equip later" leaves the gear off but still lets level select go on.
		UIConfirmationBox message = StoreScenes.TopConfirmation();
		Assert.Equal("UnlockedGameMessage", message.descriptionLabel.text);
		message.Accept(1);
		EngineHost.RunFrame();
		Assert.Equal(1, completed);
		Assert.False(inventory.GetEquipped("body_goldblack"));
		Assert.Empty(EngineHost.Errors);
	}

	[Fact]
	public void LastChanceShowsOnlyOnceAfterTheOfferExpiredAndWhileBillingWorks() {
		StoreScenes.StartGame();
		InventoryManager inventory = Singleton<InventoryManager>.Instance;
		GameUnlockManager unlock = Singleton<GameUnlockManager>.Instance;
		unlock.lastChanceDialogPrefab = StoreScenes.LastChancePrefab();
		int completed = 0;
		// With no offer start, and again while the offer is still running, the dialog is refused
		// and false is returned; it shows only after the window has passed.
		Assert.False(unlock.ShowLastChanceMessage(() => completed++));
		unlock.SetStartingOfferTime();
		Assert.False(unlock.ShowLastChanceMessage(() => completed++));
		inventory.SetOfferTimeStart(Utils.TimeSinceEpoch() - 1801);
		Assert.True(unlock.ShowLastChanceMessage(() => completed++));
		EngineHost.RunFrame();
		UIUnlockLastChanceScreen screen = UnityEngine.Object.FindObjectOfType<UIUnlockLastChanceScreen>();
		Assert.Equal("$0.99", screen.currentPriceLabel.text);
		Assert.Equal("67% OFF", screen.percentOffLabel.text);
		Assert.Equal("$2.99", screen.fullPriceLabel.text);

		// Unpaid, the click changes nothing: the screen stays on top and onComplete is not called.
		StoreScenes.Click(StoreScenes.ButtonOf(screen, 0));
		Assert.False(inventory.GetUnlockedFullGame());
		Assert.True(Singleton<WindowManager>.Instance.IsDialogTop(screen));
		Assert.Equal(0, completed);

		// Paid by the test while the screen is up: the unlock goes through and "equip now" puts
		// the awarded gear on.
		Unibiller.MarkPaidForTest("unlock_special_offer");
		StoreScenes.Click(StoreScenes.ButtonOf(screen, 0));
		Assert.True(inventory.GetUnlockedFullGame());
		// Button 0 is equip now, so the goldblack body and helm replace default_body. The
		// PUSH_LAST_CHANCE_UNLOCK event is set, and a further request returns false.
		StoreScenes.TopConfirmation().Accept(0);
		EngineHost.RunFrame();
		Assert.Equal(1, completed);
		Assert.True(inventory.GetEvent(InventoryManager.SpecialEvents.PUSH_LAST_CHANCE_UNLOCK));
		Assert.True(inventory.GetEquipped("body_goldblack") && inventory.GetEquipped("helm_goldblack"));
		Assert.False(inventory.GetEquipped("default_body"));
		Assert.False(unlock.ShowLastChanceMessage(() => completed++));
		Assert.Empty(EngineHost.Errors);

		// A fresh start with billing unreachable: even with an expired offer, the last-chance
		// dialog is refused.
		StoreScenes.StartGame(billingReachable: false);
		Singleton<GameUnlockManager>.Instance.lastChanceDialogPrefab = StoreScenes.LastChancePrefab();
		Singleton<InventoryManager>.Instance.SetOfferTimeStart(Utils.TimeSinceEpoch() - 1801);
		Assert.False(Singleton<GameUnlockManager>.Instance.ShowLastChanceMessage(null));
	}

	[Fact]
	public void AnUnlockPaidBeforeInstallIsRestoredOnceOnTheFirstStart() {
		// The product is already paid when the game starts, so the first frames restore the unlock
		// and grant the same 1000 coins as a purchase.
		StoreScenes.StartGame(paidBeforeInstall: "unlock_book");
		InventoryManager inventory = Singleton<InventoryManager>.Instance;
		EngineHost.RunFrames(5);
		Assert.True(inventory.GetUnlockedFullGame());
		Assert.Equal(1000, inventory.GetWallet());
		Assert.Empty(EngineHost.Errors);
	}

	/// <summary>
	/// The collider and DebugButton are added while the object is inactive and it is activated
	/// last, so the action is set before the component becomes active.
	/// </summary>
	static DebugButton DebugButtonFor(DebugButton.Action action) {
		GameObject obj = new GameObject("Debug" + action);
		obj.SetActive(false);
		obj.AddComponent<BoxCollider>();
		DebugButton button = obj.AddComponent<DebugButton>();
		button.action = action;
		obj.SetActive(true);
		return button;
	}

	[Fact]
	public void DebugButtonsWorkInDebugBuildsOnlyAndTheCheatMenuHidesBehindTheTwentySeventhClick() {
		StoreScenes.StartGame();
		InventoryManager inventory = Singleton<InventoryManager>.Instance;
		DebugButton releaseReset = DebugButtonFor(DebugButton.Action.reset);
		DebugButton cheat = DebugButtonFor(DebugButton.Action.cheatMenu);
		GameObject cheatPrefab = StoreScenes.Prefab("CheatMenu");
		cheatPrefab.AddComponent<UIPanel>();
		CheatDialog cheatDialog = cheatPrefab.AddComponent<CheatDialog>();
		cheatDialog.payoutAmount = StoreScenes.Label(cheatPrefab, "Payout");
		cheatDialog.strikethroughs = new[] { Host.Child(cheatPrefab, "Strike1"), Host.Child(cheatPrefab, "Strike2"), Host.Child(cheatPrefab, "Strike3") };
		cheat.cheatMenuPrefab = cheatPrefab;
		var log = Host.CaptureLog();
		// Creating a DebugArmory only logs that it is deprecated, which the test checks in the
		// captured log.
		new GameObject("Debug Armory", typeof(DebugArmory));
		EngineHost.RunFrame();
		// Outside a debug build the reset button is destroyed once a frame runs. Unity's
		// overloaded == treats a destroyed object as null, while Assert.Null checks the plain
		// reference and would fail.
		Assert.True(releaseReset == null);
		Assert.Contains("Error: Debug armory is deprecated!", log.ToString());

		// The flag is turned on only inside the try, and the finally turns it off even when an
		// assert fails, so later code sees a release build again.
		Debug.isDebugBuild = true;
		try {
			DebugButton unlockAll = DebugButtonFor(DebugButton.Action.unlockAll);
			DebugButton reset = DebugButtonFor(DebugButton.Action.reset);
			StoreScenes.Click(unlockAll);
			// Every level is completed, but the paid levels stay locked.
			Assert.False(Singleton<MasterOfUnlocking>.Instance.GetLocked("EasySpeed"));
			Assert.True(Singleton<MasterOfUnlocking>.Instance.GetLocked("CloudHopper"));
			Assert.False(inventory.GetUnlockedFullGame());

			// The cheat menu opens only on the 27th click: after 26 clicks there is no
			// CheatDialog.
			for (int i = 0; i < 26; i++) {
				StoreScenes.Click(cheat);
			}
			Assert.Null(UnityEngine.Object.FindObjectOfType<CheatDialog>());
			StoreScenes.Click(cheat);
			CheatDialog shown = UnityEngine.Object.FindObjectOfType<CheatDialog>();
			Assert.True(Singleton<WindowManager>.Instance.IsDialogTop(shown));
			// Two Accept(1) calls bring the shown payout to 1100. Accept(0) pays it out and
			// unlocks the game, so the wallet holds that 1100 plus the 1000 that a full-game
			// unlock grants in the paid-unlock test.
			shown.Accept(1);
			shown.Accept(1);
			Assert.Equal("1100", shown.payoutAmount.text);
				shown.Accept(0);
			Assert.Equal(1000 + 1100, inventory.GetWallet());
			Assert.True(inventory.GetUnlockedFullGame());

			// Reset asks for confirmation first; after YES, two seconds of frames let it clear
			// owned items and the wallet and request a quit.
			StoreScenes.Click(reset);
			StoreScenes.TopConfirmation().Accept((int)UIConfirmationBox.Result.YES);
			EngineHost.RunSeconds(2.1f);
			Assert.False(inventory.GetOwned("default_body"));
			Assert.Equal(0, inventory.GetWallet());
			Assert.True(Application.QuitRequested);
		} finally {
			Debug.isDebugBuild = false;
		}
		Assert.Empty(EngineHost.Errors);
	}
}
