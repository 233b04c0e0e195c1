/*
 * Persistent singleton that runs the level-select screen. Start sets a pending level if none
 * exists, waits a frame, then ShowLevelSelect shows the UI, refreshes locks and shows at most one
 * message. Each message's close callback, ReadyToShowLevelSelectScreen, either keeps the pending
 * level and starts the unlock hold timer or clears it. Update counts that timer down to select the
 * pending level, and polls for earned coins while nothing is shown. The shownSomething flag keeps
 * these paths from overlapping.
 */
using UnityEngine;
using System.Collections;

public class LevelSelectManager : Singleton<LevelSelectManager> {
    
	public GameObject levelSelectUIPrefab;
	
	public LevelSelectWorld world;
	public LevelSelectParams[] levelSelectParams;
	
	public float unlockAnimationHoldTime = 2f;
	public EmailManager emailManager;
	public RewardManager rewardManager;
	
	public FreeOffersManager freeOffersManager;
	
	/// <summary>
	/// ConfigChanged may overwrite these level names from config.
	/// </summary>
	private string unlockFullGameDialogLevel = "HeadScratcher";
	
	private string rateMeDialogLevel = "EasySpeed";
	private string timerStartLevel = "Get Yourself Learned Part 1";
	
	private string level2Name = "Get Yourself Learned Part 2";
	
	private GameObject levelSelectUIRoot;
	/// <summary>
	/// Seconds left before the pending level is selected; it only counts down while positive.
	/// </summary>
	private float unlockAnimationTime;
	/// <summary>
	/// True while a message opened here is up; it pauses the hold countdown and coin polling in
	/// Update.
	/// </summary>
	private bool shownSomething;
	
	// points refresh after the UI is loaded
	private bool hasTransitionController;
	
	private const float POINT_REFRESH_DELAY = 2f;
	/// <summary>
	/// Starts at zero, so the first coin check runs on the first eligible Update.
	/// </summary>
	private float pointRefreshTimer;
	
	
	// per level, remember if we've shown objective available FX
	private System.Collections.Generic.Dictionary<string, bool> objectiveAvailableFX = new System.Collections.Generic.Dictionary<string, bool>();
    
    public GameObject UIRoot {
		get { return levelSelectUIRoot; }
	}
	
	public LevelSelectWorld CurrentWorld {
		get { return world; }
	}
	
	public bool GetHasShownLevelFX(string levelName) {
		bool shown = false;
		
		if(objectiveAvailableFX.ContainsKey(levelName)) {
			shown = objectiveAvailableFX[levelName];
		}
		
		return shown;
	}
	
	public void AddLevelAsShown(string levelName) {
		// Dictionary.Add throws on a duplicate name, so call this only after GetHasShownLevelFX
		// returned false.
		objectiveAvailableFX.Add(levelName, true);
	}
	
	/// <summary>
	/// Close callback for every message and for the tournament prompt's decline. If a message was
	/// up and the pending level is still unfinished, the level stays pending and the hold timer
	/// starts; otherwise the pending level is cleared. With the default hold, unlockAnimationTime
	/// becomes 2 seconds.
	/// </summary>
	public void ReadyToShowLevelSelectScreen() {
		bool clearPending = true;
		
		if(shownSomething && ShouldAnimateTowardPending()) {
			// if we are here, it means we can do the select / move, so do it
			// don't clear pending
			clearPending = false;
			unlockAnimationTime = unlockAnimationHoldTime;
		}
		
		// Reset so Update's countdown and coin polling resume after the dialog closes.
		shownSomething = false;
		
		if(clearPending) {
			Singleton<GameProgression>.Instance.ClearPendingLevel();
		}
	}
	
	public void ShowLevelSelect() {
		// first, should get rid of all level gameobjects
		GameObject[] allLevels = FindRootTransforms();
		// Deactivates every object tagged LevelRoot before the level-select view is shown.
		for(int i=0; i<allLevels.Length; ++i) {
			allLevels[i].SetActive(false);
		}
		
		gameObject.SetActive(true);
		levelSelectUIRoot.SetActive(true);
		
		UpdateLockStatusInWorld();
		
		shownSomething = false;
		CheckForMessages();
		
		// With no message up, the hold timer starts now; otherwise it starts from the close
		// callback.
		if(!shownSomething && ShouldAnimateTowardPending()) {
			unlockAnimationTime = unlockAnimationHoldTime;
		}
		
		PlatformTools.Instance.RefreshEarnedPoints();
		
		// Force set the event start time for free coins
		if(!Singleton<GameUnlockManager>.Instance.TimerStarted() &&
		   !Singleton<InventoryManager>.Instance.GetUnlockedFullGame() &&
		   Singleton<ObjectivesManager>.Instance.IsObjectiveCompleted(timerStartLevel, ObjectivesManager.ObjectiveType.CompleteLevel)) {
			// Starts the free-offer timer when the configured level is complete and the full game
			// is still locked.
			Singleton<GameUnlockManager>.Instance.SetStartingOfferTime();
		}
	}
	
	public void HideLevelSelect() {
		gameObject.SetActive(false);
		levelSelectUIRoot.SetActive(false);
	}
	
	private bool ShouldAnimateTowardPending() {
		return Singleton<GameProgression>.Instance.HasPendingLevel && 
			  !Singleton<ObjectivesManager>.Instance.IsObjectiveCompleted(Singleton<GameProgression>.Instance.PendingLevel, ObjectivesManager.ObjectiveType.CompleteLevel);
	}
	
	private void SelectPendingLevel() {
		world.SelectLevel(Singleton<GameProgression>.Instance.PendingLevel);
	}
	
	/// <summary>
	/// Tries messages in a fixed priority and shows only the first that applies. The order is:
	/// last-chance offer, unlock prompt when the pending level follows the gate level, Google
	/// sign-in on Google Play for level 2, a one-time rate prompt, earned coins, mail, then reward.
	/// The daily reward runs only if none of these showed.
	/// </summary>
	private void CheckForMessages() {
		Logger.Assert(shownSomething == false, "Trying to show something while something is already showing.  Dawg.");
		
		shownSomething = false;
		
		bool isGooglePlay = false;
		if(Unibiller.BillingPlatform == Unibill.Impl.BillingPlatform.GooglePlay) {
			isGooglePlay = true;
		}
		
		if(Singleton<GameUnlockManager>.Instance.ShowLastChanceMessage(ReadyToShowLevelSelectScreen)) {	
			shownSomething = true;
		} else if(Singleton<GameProgression>.Instance.HasPendingLevel &&
				!Singleton<ObjectivesManager>.Instance.IsObjectiveCompleted(Singleton<GameProgression>.Instance.PendingLevel, ObjectivesManager.ObjectiveType.CompleteLevel) &&
			  	Singleton<GameProgression>.Instance.PendingLevel == Singleton<MasterOfUnlocking>.Instance.GetNextLevel(unlockFullGameDialogLevel) &&
			  	!Singleton<InventoryManager>.Instance.GetUnlockedFullGame()) {
			Singleton<UIManager>.Instance.ShowGameUnlockDialog(ReadyToShowLevelSelectScreen);
			shownSomething = true;
		} else if(isGooglePlay &&
				  Singleton<GameProgression>.Instance.HasPendingLevel &&
					!Singleton<ObjectivesManager>.Instance.IsObjectiveCompleted(Singleton<GameProgression>.Instance.PendingLevel, ObjectivesManager.ObjectiveType.CompleteLevel) &&
			      Singleton<GameProgression>.Instance.PendingLevel == level2Name &&
			      !PlatformTools.Instance.GetSignedIn()) {
			shownSomething = true;
			// Any result returns to the level-select flow; only 0 starts sign-in.
			Singleton<UIManager>.Instance.ShowDialog("PushGoogleLogin", "AcceptButton", null, null, delegate(int dialogValue) {
				if(dialogValue == 0) {
					PlatformTools.Instance.SignIn(true);
				}
				ReadyToShowLevelSelectScreen();				
			});
		} else if(Singleton<ObjectivesManager>.Instance.IsObjectiveCompleted(rateMeDialogLevel, ObjectivesManager.ObjectiveType.CompleteLevel) &&
			  !Singleton<InventoryManager>.Instance.GetEvent(InventoryManager.SpecialEvents.RATE_ME_KEY)) {
			// The flag is set before the dialog shows, so the prompt appears once even if it is
			// dismissed.
			Singleton<InventoryManager>.Instance.SetEvent(InventoryManager.SpecialEvents.RATE_ME_KEY, true);
			shownSomething = true;
			Singleton<UIManager>.Instance.ShowDialog("RateUs", "AcceptButton", "MaybeLater", null, delegate(int dialogValue) {
				if(dialogValue == 0) {
					PlatformTools.Instance.GoToAppStore();
				}
				ReadyToShowLevelSelectScreen();
			});
		} else if(freeOffersManager.CheckForEarnedCoins(ReadyToShowLevelSelectScreen, true)) {
			shownSomething = true;
		} else if(emailManager.CheckForNewMail(ReadyToShowLevelSelectScreen)) {
			shownSomething = true;
		} else if(rewardManager.CheckForReward(ReadyToShowLevelSelectScreen)) {
			shownSomething = true;
		} 
		
		// only show this after email stuff for demo cases.  It will block free coins
		if(!shownSomething && Singleton<DailyRewardManager>.Instance.CheckForDailyReward()) {
			Singleton<DailyRewardManager>.Instance.GiveRewardAndNotify(ReadyToShowLevelSelectScreen);
			shownSomething = true;
		}
	}
	
	/// <summary>
	/// Objective statistics are refreshed before the world recomputes its lock states.
	/// </summary>
	public void UpdateLockStatusInWorld() {
		Singleton<ObjectivesManager>.Instance.UpdateStatistics();
		world.UpdateLockStatus();
	}
	
	#region Interrupts
	
	private void PushTournament ()
	{
		GameObject dialog = Singleton<UIManager>.Instance.SpawnPrefab(Singleton<UIManager>.Instance.confirmBoxPrefab);
		UIConfirmationBox confirm = dialog.GetComponent<UIConfirmationBox>();
		Logger.Assert(confirm != null, "Trying to spawn a dialog that doesn't have a UIConfirmationBox in its root! (" + Singleton<UIManager>.Instance.confirmBoxPrefab.name + ")");
		
		if(confirm != null)
		{
			// Choice 0 loads the Tournament level, choice 1 returns to level select, and other
			// values do nothing.
			confirm.SetUp("PushTournamentMode", "PlayTournamentNow", "NoThanks", null, delegate(int acceptValue) {
				GameProgression progress = Singleton<GameProgression>.Instance;
				if(acceptValue == 0) {
					progress.GoToLevel("Tournament");
				} else if(acceptValue == 1) {
					ReadyToShowLevelSelectScreen();
				}
				
			});
			
			// PUSH THE CONTINUE SCREEN ON TOP OF EXISTING MENU
			Singleton<WindowManager>.Instance.ShowDialog(confirm);
		}
	}
	
	#endregion
	
	private void Awake() {
		// since we are a singleton
		DontDestroyOnLoad(gameObject);

		// create our UI root
		levelSelectUIRoot = Singleton<UIManager>.Instance.CreateNamedRoot("Level Select Root");
		
		// spawn our UI into our root
		NGUITools.AddChild(levelSelectUIRoot, levelSelectUIPrefab);
		
		// Subscribes, then applies the current config at once, so the level names are set before
		// Start uses them.
		Singleton<ConfigManager>.Instance.ConfigChangedEvent += ConfigChanged;
		ConfigChanged();
	}
	
	private IEnumerator Start() {
		// on the first level, set our active world to the correct level
        if (!Singleton<GameProgression>.Instance.HasPendingLevel)
        {

            // With no pending level, the last unlocked level becomes pending, so the screen opens
            // on it.
            string level = world.GetLastUnlockedLevel();
            
            Singleton<GameProgression>.Instance.PendingLevel = level;
        }

		hasTransitionController = Singleton<CameraTransitionController>.Exists;
		
		// Defers ShowLevelSelect by one frame.
		yield return null;

		ShowLevelSelect();
	}
	
	// Update is called once per frame
	private void Update () {
		// Without a transition controller, camera animation is treated as never running.
		bool isAnimating = hasTransitionController ? Singleton<CameraTransitionController>.Instance.Animating : false;
		
		// The timer only ticks while no transition or message is active. With a 2 second hold at
		// 60 fps, it drops below zero after about 120 frames. It then selects the pending level,
		// and because shownSomething is false, clears it.
		if(unlockAnimationTime > 0f && !isAnimating && !shownSomething) {
			// super hacky.  we don't know if any quests changed or not
			// so after we've had the close for (holdTime), take our destination level and
			// unlock it to force the new status.  this will only animate if things really changed
			unlockAnimationTime -= Time.deltaTime;
			if(unlockAnimationTime < 0f) {
				SelectPendingLevel();
				ReadyToShowLevelSelectScreen();
			}
		}
		
		
		// When earned coins are found, the coin message shows and polling stops until it closes;
		// when none are found, the next check waits two seconds.
		if(!shownSomething) {
			if(!Singleton<WindowManager>.Instance.AnyDialogShowing()) {
				pointRefreshTimer -= Time.deltaTime;
				if(pointRefreshTimer < 0f) {
					if(freeOffersManager.CheckForEarnedCoins(ReadyToShowLevelSelectScreen, true)) {
						shownSomething = true;
					} else {
						// refresh in 2 sec
						pointRefreshTimer = POINT_REFRESH_DELAY;
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Returns all objects with tag LevelRoot
	/// </summary>
	private GameObject[] FindRootTransforms() {
		GameObject[] roots = GameObject.FindGameObjectsWithTag("LevelRoot");

		// In debug builds, finding more than one LevelRoot asserts with all their names; the full
		// array is still returned.
		if(roots.Length > 1 && Debug.isDebugBuild) {
			System.Text.StringBuilder sb = new System.Text.StringBuilder();
			foreach(GameObject o in roots)
			{
				sb.Append('"');
				sb.Append(o.name);
				sb.Append("\" ");
			}
			
			Logger.Assert(false, "Level has more than one LevelRoot object!  Names: " + sb.ToString());
		}

		return roots;
	}
	
	/// <summary>
	/// Each lookup passes the current value as its default.
	/// </summary>
	private void ConfigChanged() {
		unlockFullGameDialogLevel = Singleton<ConfigManager>.Instance.GetValue("progression.unlockGameLevelRequirement",
																			   unlockFullGameDialogLevel);
		
		rateMeDialogLevel = Singleton<ConfigManager>.Instance.GetValue("progression.rateMeLevelRequirement", 
																	   rateMeDialogLevel);
		timerStartLevel = Singleton<ConfigManager>.Instance.GetValue("progression.timerStartLevelRequirement", 
																	 timerStartLevel);
	}
}
