/*
 * Drives the game's scene-to-scene flow. Public navigation calls (title, store, tournament, next
 * or previous level, resets) go through GoToLevel and StartLevelLoad into the LoadLevel coroutine.
 * A level-select request instead runs ShowLevelSelect in place when a LevelSelectManager already
 * exists. currentLevelName and previousLevelName are updated before a coroutine starts, so the
 * coroutines read their destination from currentLevelName. loadInProgress stays true for each
 * whole transition and blocks new ones. Each transition freezes Time.timeScale, fades to black
 * when a CameraTransitionController exists, swaps content, restores time and fades back in.
 */
using UnityEngine;
using System;
using System.Collections;

public class GameProgression : Singleton<GameProgression> {

	/// <summary>
	/// Scene names compared with Equals; IsGameplayLevel treats any name not listed here as a
	/// playable level.
	/// </summary>
	static readonly string STARTUP_LEVEL_NAME = "Startup";
	static readonly string TITLE_LEVEL_NAME = "Title";
	static readonly string LEVEL_SELECT_LEVEL_NAME = "LevelSelect";
	static readonly string STORE_LEVEL_NAME = "Store";
	static readonly string TOURNAMENT_LEVEL_NAME = "Tournament";
	static readonly string CUTSCENE1_NAME = "TrainingGroundsIntro";
	static readonly string CUTSCENE2_NAME = "CloudWorldIntro";
	static readonly string CUTSCENE3_NAME = "CastleWorldIntro";
	static readonly string CUTSCENE4_NAME = "LavaWorldIntro";
	static readonly string SCREENSHOT_NAME = "Screenshot";

	/// <summary>
	/// Set at the start of LoadLevel, ShowLevelSelect and RestartCheckpoint and cleared on their
	/// last line; StartLevelLoad, GoToLevelSelect, ResetLevel and IsGameRunning all consult it.
	/// </summary>
	bool loadInProgress;
	/// <summary>
	/// Time.time at the end of the last transition; CompleteLevel subtracts it from Time.time to
	/// report completion time, and NewGame and ContinueGame zero it.
	/// </summary>
	float lastLevelChangeTime;
	bool qualityChangePending;
	int currentLevelDeaths;
	bool tutorialShown;
	/// <summary>
	/// Becomes true only when LoadLevel finishes a gameplay level; every non-gameplay navigation
	/// method clears it.
	/// </summary>
	bool runningGame;
	string currentLevelName;
	string previousLevelName;
	/// <summary>
	/// Null means no pending level, which is exactly what HasPendingLevel tests.
	/// </summary>
	string pendingLevelName;

	public int CurrentLevelDeaths { 
		get { 
			return currentLevelDeaths;
		}
	}

	public bool TutorialShown {
		get {
			return tutorialShown;
		}
		set {
			tutorialShown = value;
		}
	}

	public bool HasPendingLevel {
		get {
			return pendingLevelName != null;
		}
	}

	public string PendingLevel {
		get {
			return pendingLevelName;
		}
		set {
			pendingLevelName = value;
		}
	}

	/// <summary>
	/// Seeds currentLevelName with the scene that was open at launch, so the first StartLevelLoad
	/// records it as the previous level.
	/// </summary>
	void Awake() {
		currentLevelName = Application.loadedLevelName;
		Application.backgroundLoadingPriority = ThreadPriority.High;
		loadInProgress = false;
	}
	
	public void DebugEquipment() {
		Singleton<InventoryManager>.Instance.BuyItem("helm_feathered", 0);
		Singleton<InventoryManager>.Instance.BuyItem("default_sword", 0);
		Singleton<InventoryManager>.Instance.BuyItem("default_shield", 0);
		Singleton<InventoryManager>.Instance.SetEquipped("helm_feathered", true);
		Singleton<InventoryManager>.Instance.SetEquipped("default_sword", true);
		Singleton<InventoryManager>.Instance.SetEquipped("default_shield", true);
		Singleton<InventoryManager>.Instance.SetEquipped("trail_blue", true);
		PlatformTools.Instance.SetLightingQuality(PlatformTools.LightingQuality.Normal);
	}

	/// <summary>
	/// Grants the starting gear at price 0 and equips it; default_head is owned but left unequipped
	/// because helm_feathered is worn instead.
	/// </summary>
	public void NewGame() {
		Singleton<BillingManager>.Instance.RestoreTransactions(null);
		Singleton<InventoryManager>.Instance.BuyItem("helm_feathered", 0);
		Singleton<InventoryManager>.Instance.BuyItem("default_head", 0);
		Singleton<InventoryManager>.Instance.BuyItem("default_body", 0);
		Singleton<InventoryManager>.Instance.BuyItem("default_shield", 0);
		Singleton<InventoryManager>.Instance.BuyItem("default_sword", 0);
		Singleton<InventoryManager>.Instance.BuyItem("trail_blue", 0);
		Singleton<InventoryManager>.Instance.SetEquipped("helm_feathered", true);
		Singleton<InventoryManager>.Instance.SetEquipped("default_head", false);
		Singleton<InventoryManager>.Instance.SetEquipped("default_body", true);
		Singleton<InventoryManager>.Instance.SetEquipped("default_shield", true);
		Singleton<InventoryManager>.Instance.SetEquipped("default_sword", true);
		Singleton<InventoryManager>.Instance.SetEquipped("trail_blue", true);
		Singleton<InventoryManager>.Instance.BuyTournamentLives(Singleton<TournamentManager>.Instance.NewGameTournamentLives, 0);
		lastLevelChangeTime = 0f;
		Singleton<ObjectivesManager>.Instance.UpdateStatistics();
	}

	public void ContinueGame() {
		lastLevelChangeTime = 0f;
		Singleton<ObjectivesManager>.Instance.UpdateStatistics();
	}
	
	public void GoToTitle() {
		GoToLevel(TITLE_LEVEL_NAME);
		currentLevelDeaths = 0;
		tutorialShown = false;
		runningGame = false;
	}

	/// <summary>
	/// Does nothing when level select is already current. If a LevelSelectManager exists, the menu
	/// is shown in the current scene rather than by loading a scene. That path bypasses
	/// StartLevelLoad, so it updates the level names itself. The death count and tutorial flag are
	/// reset even when a load already in progress stops anything from starting.
	/// </summary>
	public void GoToLevelSelect() {
		if(currentLevelName != LEVEL_SELECT_LEVEL_NAME) {
			Analytics.LogEvent("Scene:" + LEVEL_SELECT_LEVEL_NAME);
			Singleton<InventoryManager>.Instance.AllowSaves = true;
			if(Singleton<LevelSelectManager>.Exists) {
				if(!loadInProgress) {
					previousLevelName = currentLevelName;
					currentLevelName = LEVEL_SELECT_LEVEL_NAME;
					StartCoroutine(ShowLevelSelect());
				}
			}
			else {
				StartLevelLoad(LEVEL_SELECT_LEVEL_NAME);
			}
	
			currentLevelDeaths = 0;
			tutorialShown = false;
			runningGame = false;
		}
	}

	public void GoToStore() {
		GoToLevel(STORE_LEVEL_NAME);
		runningGame = false;
	}

	public void GoToScreenshot() {
		GoToLevel(SCREENSHOT_NAME);
		runningGame = false;
	}

	public void GoToTournament() {
		GoToLevel(TOURNAMENT_LEVEL_NAME);
		runningGame = false;
	}

	public string GetCurrentLevel() {
		return currentLevelName;
	}

	public string GetPreviousLevel() {
		return previousLevelName;
	}

	public string GetNextLevel() {
		string next = Singleton<MasterOfUnlocking>.Instance.GetNextLevel(currentLevelName);
		if (next != null && Singleton<MasterOfUnlocking>.Instance.GetLocked(currentLevelName)) {
			next = null;
		}
		return next;
	}

	public void ClearPendingLevel() {
		pendingLevelName = null;
	}

	/// <summary>
	/// False during any transition, including a checkpoint restart, even when the level being
	/// played is a gameplay level.
	/// </summary>
	public bool IsGameRunning() {
		return runningGame && !loadInProgress;
	}

	public bool OwnsSpecialItem(int worldIndex) {
		string specialItemName = GetSpecialItemName (worldIndex);
		return specialItemName != null && Singleton<InventoryManager>.Instance.GetOwned (specialItemName);
	}

	/// <summary>
	/// World indices 0 to 3 each map to one item; any other index returns null, which
	/// OwnsSpecialItem reports as not owned.
	/// </summary>
	public string GetSpecialItemName(int worldIndex) {
		string specialItemName = null;
		switch (worldIndex) {
		case 0:
			specialItemName = "body_knightmare";
			break;
		case 1:
			specialItemName = "helm_knightmare";
			break;
		case 2:
			specialItemName = "weapon_knightmare";
			break;
		case 3:
			specialItemName = "shield_knightmare";
			break;
		}
		return specialItemName;
	}

	public void CompleteCurrentLevel(ObjectivesManager.ObjectiveType[] completedObjectives) {
		CompleteLevel(currentLevelName, completedObjectives);
	}

	/// <summary>
	/// Marks each listed objective complete, awards the level's item, checks the all-objectives
	/// achievement, refreshes statistics and logs the elapsed time.
	/// </summary>
	public void CompleteLevel(string levelName, ObjectivesManager.ObjectiveType[] completedObjectives) {
		InventoryManager inv = Singleton<InventoryManager>.Instance;

		for (int i = 0; i < completedObjectives.Length; i++) {
			inv.SetLevelObjectiveComplete(levelName, completedObjectives[i]);
		}

		// if the level awards an item, and its not already equipped, give it for free
		string awardItem = Singleton<MasterOfUnlocking>.Instance.GetAwardItem(levelName);
		if (awardItem != null && !inv.GetEquipped(awardItem)) {
			inv.BuyItem(awardItem, 0);
		}

		Singleton<AchievementUnlocker>.Instance.CheckIfAllObjectivesComplete(levelName, true);

		Singleton<ObjectivesManager>.Instance.UpdateStatistics();
		// Whole seconds since the last transition finished, truncated: Time.time 130.7 with
		// lastLevelChangeTime 40.2 logs 90.
		Analytics.LogEventWithValue("Levels:Completion Time:" + levelName, (int)(Time.time - lastLevelChangeTime));
	}
	
	public void GoToNextLevel() {
		string next = Singleton<MasterOfUnlocking>.Instance.GetNextLevel(currentLevelName);
		// Falls back to level select when there is no next level, the next one is locked, or its
		// item requirements are unmet.
		if (next != null && !Singleton<MasterOfUnlocking>.Instance.GetLocked(next)) {
			string message;
			if(Singleton<MasterOfUnlocking>.Instance.ItemRequirementsMet(next, out message)) {
				GoToLevel(next);
			}
			else {
				GoToLevelSelect();
			}
		}
		else {
			GoToLevelSelect();
		}
		
		// These resets happen whichever destination was chosen above.
		currentLevelDeaths = 0;
		tutorialShown = false;
	}
	
	public bool LoadInProgress() {
		return loadInProgress;
	}
	
	/// <summary>
	/// On the title screen, time keeps running through the fade-out and is frozen only afterwards;
	/// everywhere else it is frozen before the fade starts.
	/// </summary>
	bool StopTimeBeforeIris(string name) {
		return !name.Equals(TITLE_LEVEL_NAME);
	}
	
	/// <summary>
	/// Leaving Startup skips the fade to black unless the camera is already at black.
	/// </summary>
	bool ToBlackOnLoad(string name) {
		return !name.Equals(STARTUP_LEVEL_NAME);
	}
	
	/// <summary>
	/// When the previous scene was Startup, LoadLevel skips its fade-out entirely and snaps the
	/// camera to black after the new scene loads.
	/// </summary>
	bool ForceBlackOnUnload(string name) {
		return name.Equals(STARTUP_LEVEL_NAME);
	}
	
	public bool IsStore(string name) {
		return name.Equals(STORE_LEVEL_NAME);
	}
	
	/// <summary>
	/// A blacklist, so level names from MasterOfUnlocking count as gameplay without being listed; a
	/// null name throws NullReferenceException.
	/// </summary>
	public bool IsGameplayLevel(string name) {
		return 	!name.Equals(STARTUP_LEVEL_NAME) && 
				!name.Equals(TITLE_LEVEL_NAME) && 
				!name.Equals(STORE_LEVEL_NAME) &&
				!name.Equals(LEVEL_SELECT_LEVEL_NAME) &&
				!name.Equals(TOURNAMENT_LEVEL_NAME) &&
				!name.Equals(CUTSCENE1_NAME) &&
				!name.Equals(CUTSCENE2_NAME) &&
				!name.Equals(CUTSCENE3_NAME) &&
				!name.Equals(CUTSCENE4_NAME) &&				
				!name.Equals(SCREENSHOT_NAME);
	}

	public bool IsCutsceneLevel(string name) {
		return	name.Equals(CUTSCENE1_NAME) ||
				name.Equals(CUTSCENE2_NAME) ||
				name.Equals(CUTSCENE3_NAME) ||
				name.Equals(CUTSCENE4_NAME);
	}

	/// <summary>
	/// Expects currentLevelName to already equal name, as StartLevelLoad arranges; the gameplay
	/// test below reads currentLevelName while loading, music and analytics use name. The
	/// loadInProgress guard lives in the callers, not here.
	/// </summary>
	public IEnumerator LoadLevel(string name) {
		Logger.Log("Loading level async: " + name);
		loadInProgress = true;
		Singleton<InventoryManager>.Instance.AllowSaves = true;
		if(StopTimeBeforeIris(currentLevelName)) {
			Time.timeScale = 0.0f;
		}
		Singleton<MusicController>.Instance.EndMusic(name);
		if(Singleton<CameraTransitionController>.Exists && !ForceBlackOnUnload(previousLevelName)) {
			if(ToBlackOnLoad(currentLevelName) || Singleton<CameraTransitionController>.Instance.AtBlack) {
				Singleton<CameraTransitionController>.Instance.ToBlack();
				while(Singleton<CameraTransitionController>.Instance.Animating) {
					yield return null;
				}
			}
		}
		if(!StopTimeBeforeIris(currentLevelName)) {
			Time.timeScale = 0.0f;
		}

		Singleton<QualityControlManager>.Instance.SetSampledQuality();
		Singleton<UIManager>.Instance.FlushLevelUI();
		
		// Decided once here and reused after the scene changes, because later checks depend on the
		// kind of scene being loaded.
		bool loadingGameplayLevel = IsGameplayLevel(currentLevelName);

		if(Singleton<LevelSelectManager>.Exists) {
			Singleton<LevelSelectManager>.Instance.HideLevelSelect();
		}
		
		// Gameplay levels show a loading screen. The camera snaps out of black so the screen is
		// visible, and the animation is waited out with the real-time helper because
		// Time.timeScale is 0 here.
		if(loadingGameplayLevel) {
			float animationTime = Singleton<UIManager>.Instance.ShowLevelLoading(name);
			yield return null;
			if(Singleton<CameraTransitionController>.Exists) {
				Singleton<CameraTransitionController>.Instance.SnapFromBlack();
			}
			yield return StartCoroutine(Utils.WaitForSecondsRealTime(animationTime));
		}

		Singleton<InputManager>.Instance.Reset();
		Singleton<AchievementUnlocker>.Instance.NewLevel();

		// Gameplay scenes load asynchronously behind the loading screen; menus and cutscenes load
		// synchronously.
		if(loadingGameplayLevel) {
			yield return Application.LoadLevelAsync(name);
		}
		else {
			Application.LoadLevel(name);
		}
		
		Logger.Log("Loaded!");
		
		// Keeps gravity's strength but points it straight down again: (3, -4, 0), magnitude 5,
		// becomes (0, -5, 0).
		Physics.gravity = -Vector3.up * Physics.gravity.magnitude;
		
		if(ForceBlackOnUnload(previousLevelName) && Singleton<CameraTransitionController>.Exists) {
			Singleton<CameraTransitionController>.Instance.SnapToBlack();
		}

		// One frame passes before the audio listener is looked up in the new scene.
		yield return null;
		Singleton<AudioManager>.Instance.FindNewListener();

		PlatformTools.Instance.PostLoadOptimize();

		Singleton<MusicController>.Instance.LoadMusic(name);
		yield return null;

		// Runs after the old scene is gone, so its assets can be released before play resumes.
		yield return Resources.UnloadUnusedAssets();
		GC.Collect();
		// The new scene's GameFlowController may set a custom time scale; without one, time
		// returns to 1.
		float timeScale = 1.0f;
		GameObject gameFlowController = GameObject.Find("Game Flow Controller");
		if(gameFlowController) {
			GameFlowController controller = gameFlowController.GetComponent<GameFlowController>();
			if(controller) {
				timeScale = controller.TimeScale;
			}
		}
		Time.timeScale = timeScale;

		// Gameplay start: sets an initial checkpoint if none exists, prepares the intro camera and
		// hides the HUD. It then shows a ready prompt and waits, with no timeout, for a click or
		// Button1. Saves are switched off once play begins, and the HUD reappears after the
		// intro's duration.
		if(loadingGameplayLevel) {
			if(Singleton<CheckpointRegistry>.Exists && !Singleton<CheckpointRegistry>.Instance.CheckpointSet) {
				Singleton<CheckpointRegistry>.Instance.SetCheckpoint();
			}
			IntroCameraMotion introCamera = Camera.main.GetComponent<IntroCameraMotion>();
			if(introCamera) {
				introCamera.Setup();
			}
			Singleton<HUDManager>.Instance.Hide();
			Singleton<UIManager>.Instance.ShowLevelReady();
			while(!Input.GetMouseButtonDown(0) &&
				  !Singleton<InputManager>.Instance.GetTriggered(InputManager.KeyType.Button1)) {
				yield return null;
			}
			Singleton<InventoryManager>.Instance.AllowSaves = false;
			Singleton<UIManager>.Instance.HideLevelReady();
			float introDuration = 0f;
			if(introCamera) {
				introCamera.Play();
				introDuration = introCamera.Duration;
			}
			Singleton<HUDManager>.Instance.Show(introDuration);
		}

		Singleton<MusicController>.Instance.StartMusic();
		if(Singleton<CameraTransitionController>.Exists) {
			Singleton<CameraTransitionController>.Instance.FromBlack();
			while(Singleton<CameraTransitionController>.Instance.Animating) {
				yield return null;
			}
		}

		if(IsGameplayLevel(name)) {
			if(Singleton<TournamentManager>.Instance.TournamentActive) {
				Analytics.LogEvent("Tournament:Levels:Started:" + name);
			}
			else {
				Analytics.LogEvent("Levels:Started:" + name);
			}
		}
		// Ends the transition; runningGame is true only when a gameplay level was loaded.
		lastLevelChangeTime = Time.time;
		loadInProgress = false;
		runningGame = loadingGameplayLevel;
	}
	
	/// <summary>
	/// Shows the level select inside the current scene, following the same order as LoadLevel
	/// without a scene load. Unlike LoadLevel, it does not check ForceBlackOnUnload, restores time
	/// to 1 rather than a GameFlowController value, and unloads assets only when a camera
	/// transition controller exists.
	/// </summary>
	IEnumerator ShowLevelSelect() {
		loadInProgress = true;
		if(StopTimeBeforeIris(currentLevelName)) {
			Time.timeScale = 0.0f;
		}
		Singleton<MusicController>.Instance.EndMusic(LEVEL_SELECT_LEVEL_NAME);
		if(Singleton<CameraTransitionController>.Exists) {
			if(ToBlackOnLoad(currentLevelName) || Singleton<CameraTransitionController>.Instance.AtBlack) {
				Singleton<CameraTransitionController>.Instance.ToBlack();
				while(Singleton<CameraTransitionController>.Instance.Animating) {
					yield return null;
				}
			}
		}
		if(!StopTimeBeforeIris(currentLevelName)) {
			Time.timeScale = 0.0f;
		}

		Singleton<QualityControlManager>.Instance.SetSampledQuality();
		Singleton<UIManager>.Instance.FlushLevelUI();
		Singleton<InputManager>.Instance.Reset();
		Singleton<AchievementUnlocker>.Instance.NewLevel();
		Singleton<LevelSelectManager>.Instance.ShowLevelSelect();
		yield return null;
		Singleton<MusicController>.Instance.LoadMusic(LEVEL_SELECT_LEVEL_NAME);
		
		if(Singleton<CameraTransitionController>.Exists) {
			yield return null;
			yield return Resources.UnloadUnusedAssets();
			GC.Collect();
			Singleton<MusicController>.Instance.StartMusic();
			Time.timeScale = 1.0f;
			Singleton<CameraTransitionController>.Instance.FromBlack();
			while(Singleton<CameraTransitionController>.Instance.Animating) {
				yield return null;
			}
		}
		else {
			Time.timeScale = 1.0f;
		}

		lastLevelChangeTime = Time.time;
		loadInProgress = false;
		runningGame = false;
	}
	
	
	/// <summary>
	/// Restores the saved checkpoint without reloading the scene, so currentLevelName and the death
	/// count are unchanged. Time is frozen unconditionally, and the GameFlowController is unpaused
	/// as the time scale is restored.
	/// </summary>
	public IEnumerator RestartCheckpoint() {
		loadInProgress = true;
		Time.timeScale = 0.0f;
		if(Singleton<CameraTransitionController>.Exists) {
			Singleton<CameraTransitionController>.Instance.ToBlack();
			while(Singleton<CameraTransitionController>.Instance.Animating) {
				yield return null;
			}
		}
		if(Singleton<LevelSelectManager>.Exists) {
			Singleton<LevelSelectManager>.Instance.HideLevelSelect();
		}

		Singleton<InputManager>.Instance.Reset();
		Singleton<AchievementUnlocker>.Instance.NewLevel();
		Singleton<CheckpointRegistry>.Instance.RestoreCheckpoint();

		yield return null;

		if(Singleton<CameraTransitionController>.Exists) {
			yield return null;
			GC.Collect();
			float timeScale = 1.0f;
			GameFlowController gameFlowController = Singleton<GameFlowController>.Instance;
			if(gameFlowController) {
				timeScale = gameFlowController.TimeScale;
				gameFlowController.Unpause();
			}
			Time.timeScale = timeScale;
			Singleton<CameraTransitionController>.Instance.FromBlack();
			while(Singleton<CameraTransitionController>.Instance.Animating) {
				yield return null;
			}
		}
		else {
			Time.timeScale = 1.0f;
		}
		loadInProgress = false;
	}

	/// <summary>
	/// With no recorded previous level, this falls back to the title screen; a previous name of
	/// LevelSelect is sent through GoToLevelSelect by GoToLevel.
	/// </summary>
	public void GoToPreviousLevel() {
		if(previousLevelName != null) {
			GoToLevel(previousLevelName);
		}
		else {
			GoToLevel(TITLE_LEVEL_NAME);
		}
	}
	
	public void ClearPreviousLevel() {
		previousLevelName = LEVEL_SELECT_LEVEL_NAME;
	}
	
	/// <summary>
	/// The level select name is routed to GoToLevelSelect so an existing LevelSelectManager can be
	/// reused instead of reloading.
	/// </summary>
	public void GoToLevel(string name) {
		if(!LEVEL_SELECT_LEVEL_NAME.Equals(name)) {
			StartLevelLoad(name);
		}
		else {
			GoToLevelSelect();
		}
	}
	
	/// <summary>
	/// Silently ignored while a load is in progress. The names are updated before the coroutine
	/// starts, because LoadLevel reads currentLevelName.
	/// </summary>
	void StartLevelLoad(string name) {
		if(!loadInProgress) {
			previousLevelName = currentLevelName;
			currentLevelName = name;
			Analytics.LogEvent("Scenes:" + currentLevelName);
			Logger.Log("Preparing to load : " + name);
			StartCoroutine(LoadLevel(name));
		}
	}
	
	/// <summary>
	/// Only counts the death; GoToTitle, GoToLevelSelect and GoToNextLevel reset the count.
	/// </summary>
	public void PlayerDeath(Vector3 position, HitRecord.HitType type) {
		currentLevelDeaths++;
	}
	
	/// <summary>
	/// In a tournament the death goes to TournamentManager. Otherwise the level restarts from the
	/// checkpoint when one is set and checkpoints are switched on in the inventory, and reloads the
	/// whole scene when not.
	/// </summary>
	public void ResetLevel() {
		if(!loadInProgress) {
			if(!Singleton<TournamentManager>.Instance.TournamentActive) {
				if(Singleton<CheckpointRegistry>.Exists && Singleton<CheckpointRegistry>.Instance.CheckpointSet && Singleton<InventoryManager>.Instance.GetCheckpointsOn()) {
					StartCoroutine(RestartCheckpoint());
				}
				else {
					GoToLevel(currentLevelName);
				}
			}
			else {
				Singleton<TournamentManager>.Instance.PlayerDied();
			}
		}
	}

	/// <summary>
	/// Always reloads the scene, ignoring any checkpoint.
	/// </summary>
	public void ResetLevelFromStart() {
		if(!loadInProgress) {
			GoToLevel(currentLevelName);
		}
	}

	/// <summary>
	/// Levels for which ObjectivesManager returns no objective list are skipped; every other level
	/// gets all its objectives, the secret objective and grade S.
	/// </summary>
	public void UnlockAllLevels() {
		string[] allLevelNames = Singleton<MasterOfUnlocking>.Instance.GetAllLevelNames();
		for(int i = 0; i < allLevelNames.Length; i++) {
			ObjectivesManager.ObjectiveType[] completedObjectives = Singleton<ObjectivesManager>.Instance.GetObjectivesForLevel(allLevelNames[i]);
			if(completedObjectives != null) {
				CompleteLevel(allLevelNames[i], completedObjectives);
				Singleton<InventoryManager>.Instance.SetLevelGrade(allLevelNames[i], InventoryManager.LevelGrade.S);
				Singleton<InventoryManager>.Instance.SetLevelObjectiveComplete(allLevelNames[i], ObjectivesManager.ObjectiveType.GotSecret);
			}
		}
	}
}
