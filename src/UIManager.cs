using System;
using UnityEngine;

/// <summary>
/// Puts the game's screens and dialogs up. Prefabs are spawned under one UI root, which
/// FlushLevelUI empties when a level changes; CreateNamedRoot makes separate roots that stay.
/// Dialogs go on screen through WindowManager. The prefabs are set in the inspector; when one is
/// missing the call logs it and carries on without that screen.
/// </summary>
public class UIManager : Singleton<UIManager> {
	public GameObject uiRoot;
	public GameObject confirmBoxPrefab;
	public GameObject unlockFullGamePrefab;
	public GameObject levelStartPrefab;
	public GameObject levelLoadingPrefab;
	public GameObject levelReadyPrefab;
	public GameObject resultsPrefab;

	private bool controllerMode;
	private bool achievementShowing;
	private LevelSelectScreen levelStartScreen;
	private GameObject levelLoading;
	private GameObject levelReady;

	/// <summary>
	/// True while a game controller is connected.
	/// </summary>
	public bool ControllerMode {
		get { return controllerMode; }
		set { controllerMode = value; }
	}

	/// <summary>
	/// True while an achievement popup is on screen.
	/// </summary>
	public bool AchievementShowing {
		get { return achievementShowing; }
		set { achievementShowing = value; }
	}

	public GameObject GetRoot() {
		if (uiRoot == null) {
			uiRoot = CreateNamedRoot("UI Root");
		}
		return uiRoot;
	}

	/// <summary>
	/// A new root for UI that lives on across levels.
	/// </summary>
	public GameObject CreateNamedRoot(string rootName) {
		GameObject root = new GameObject(rootName);
		root.layer = (int)Constants.Layers.GUI;
		DontDestroyOnLoad(root);
		return root;
	}

	/// <summary>
	/// Spawns prefab under the UI root.
	/// </summary>
	public GameObject SpawnPrefab(GameObject prefab) {
		return NGUITools.AddChild(GetRoot(), prefab);
	}

	/// <summary>
	/// Removes the UI spawned for the level that is being left.
	/// </summary>
	public void FlushLevelUI() {
		if (uiRoot == null) {
			return;
		}
		foreach (Transform child in uiRoot.transform) {
			Destroy(child.gameObject);
		}
		levelStartScreen = null;
	}

	/// <summary>
	/// The standard confirmation box: the description, one or two buttons and an optional title,
	/// all localization keys. callback gets the pressed button's value.
	/// </summary>
	public void ShowDialog(string description, string accept, string accept2, string title, Action<int> callback) {
		GameObject dialog = SpawnPrefab(confirmBoxPrefab);
		UIConfirmationBox box = dialog.GetComponent<UIConfirmationBox>();
		box.SetUp(description, accept, accept2, title, callback);
		Singleton<WindowManager>.Instance.ShowDialog(box);
	}

	/// <summary>
	/// Offers the full-game unlock. onComplete runs when the offer is done with.
	/// </summary>
	public void ShowGameUnlockDialog(Action onComplete) {
		UIUnlockFullGameScreen screen = SpawnPrefab(unlockFullGamePrefab).GetComponent<UIUnlockFullGameScreen>();
		screen.Setup(onComplete);
		Singleton<WindowManager>.Instance.ShowDialog(screen);
	}

	/// <summary>
	/// The level-start screen for levelName with its objectives; with forceSelection the given
	/// objective is the selected one.
	/// </summary>
	public void ShowLevelStart(string levelName, bool forceSelection, ObjectivesManager.ObjectiveType objective) {
		if (levelStartScreen == null) {
			levelStartScreen = SpawnPrefab(levelStartPrefab).GetComponent<LevelSelectScreen>();
		}
		levelStartScreen.Setup(levelName, forceSelection, objective);
		Singleton<WindowManager>.Instance.ShowDialog(levelStartScreen);
	}

	/// <summary>
	/// Shows the loading screen for levelName and returns how long its animation runs (0 without
	/// one).
	/// </summary>
	public float ShowLevelLoading(string levelName) {
		if (levelLoadingPrefab == null) {
			Logger.Log("UIManager: no loading screen for " + levelName);
			return 0f;
		}
		levelLoading = SpawnPrefab(levelLoadingPrefab);
		UILabel title = levelLoading.GetComponentInChildren<UILabel>();
		if (title != null) {
			title.text = Localization.Localize(levelName);
		}
		float animationTime = 0f;
		Animation anim = levelLoading.GetComponentInChildren<Animation>();
		if (anim != null && anim.clip != null) {
			anim.Play();
			animationTime = anim.clip.length;
		}
		return animationTime;
	}

	/// <summary>
	/// The level is loaded: the prompt to tap to start shows.
	/// </summary>
	public void ShowLevelReady() {
		if (levelReadyPrefab == null) {
			Logger.Log("UIManager: no level ready prompt");
			return;
		}
		levelReady = SpawnPrefab(levelReadyPrefab);
	}

	/// <summary>
	/// Play starts: the loading screen and the ready prompt go away.
	/// </summary>
	public void HideLevelReady() {
		if (levelReady != null) {
			Destroy(levelReady);
		}
		if (levelLoading != null) {
			Destroy(levelLoading);
		}
		levelReady = null;
		levelLoading = null;
	}

	/// <summary>
	/// The results screen for a finished level; it runs its reveal sequence.
	/// </summary>
	public void ShowResults(LevelEnd.ResultsInfo results) {
		ResultsScreen screen = SpawnPrefab(resultsPrefab).GetComponent<ResultsScreen>();
		screen.SetUp(results);
		Singleton<WindowManager>.Instance.ShowDialog(screen);
		screen.StartSequence();
	}

	/// <summary>
	/// Sprite name of a grade's stamp on the level-start and results screens; none for an ungraded
	/// level.
	/// </summary>
	public string GetGradeIcon(InventoryManager.LevelGrade grade) {
		if (grade == InventoryManager.LevelGrade.U || grade == InventoryManager.LevelGrade.Incomplete) {
			return string.Empty;
		}
		return "grade" + grade;
	}

	/// <summary>
	/// Sprite name of a grade's small icon on the level-select map; none for an ungraded level.
	/// </summary>
	public string GetGradeIconLevelMap(InventoryManager.LevelGrade grade) {
		if (grade == InventoryManager.LevelGrade.U || grade == InventoryManager.LevelGrade.Incomplete) {
			return string.Empty;
		}
		return "mapGrade" + grade;
	}

	/// <summary>
	/// The time left on the special offer as h:mm:ss.
	/// </summary>
	public string UpdateOfferCountdown() {
		long remaining = Singleton<GameUnlockManager>.Instance.GetRemainingOfferTime();
		if (remaining < 0) {
			remaining = 0;
		}
		long hours = remaining / 3600;
		long minutes = (remaining / 60) % 60;
		long seconds = remaining % 60;
		return string.Format("{0}:{1:00}:{2:00}", hours, minutes, seconds);
	}
}
