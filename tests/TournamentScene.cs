/*
 * Builds, in code, the prefabs and scenes the tournament tests need and drives a run. StartGame
 * boots a new save and waits for the title. It then creates inactive, load-surviving prefabs for
 * the mask, confirmation boxes, lives shop, pause screen and the continue, complete and reward
 * dialogs, and assigns them to the managers' fields. It also registers builders for the Tournament
 * scene and every level. The static livesDialogPrefab is shared by the continue, complete and
 * start dialogs, so StartGame must run before the Tournament scene is built; Die, CollectCoins,
 * ClickTournamentButton and WaitForLoad then play a run, and Top and Label read its result.
 */
using System.Reflection;
using UnityEngine;

/// <summary>
/// What the engine's prefabs and the Tournament scene hold for the tournament tests: the
/// dialogs, set on the managers as the inspector sets them.
/// </summary>
static class TournamentScene {
	/// <summary>
	/// Set by StartGame and read by BuildTournamentScene each time the Tournament scene loads; it
	/// stays null until StartGame runs.
	/// </summary>
	public static GameObject livesDialogPrefab;

	/// <summary>A prefab: kept across loads and inactive, so only its copies run.</summary>
	public static GameObject Prefab(string name) {
		GameObject go = new GameObject(name);
		Object.DontDestroyOnLoad(go);
		go.SetActive(false);
		go.AddComponent<UIPanel>();
		return go;
	}

	/// <summary>
	/// Makes a new GameObject under parent and returns the T added to it, so a field can be wired
	/// in one line.
	/// </summary>
	public static T Child<T>(GameObject parent, string name) where T : Component {
		GameObject go = new GameObject(name);
		go.transform.parent = parent.transform;
		return go.AddComponent<T>();
	}

	/// <summary>
	/// Builds a confirmation-box prefab with its description, accept and title labels and its three
	/// button objects.
	/// </summary>
	public static GameObject ConfirmBox<T>() where T : UIConfirmationBox {
		GameObject prefab = Prefab("ConfirmBox");
		T box = prefab.AddComponent<T>();
		box.descriptionLabel = Child<UILabel>(prefab, "Description");
		box.acceptLabel = Child<UILabel>(prefab, "Accept");
		box.accept2Label = Child<UILabel>(prefab, "Accept2");
		box.titleLabel = Child<UILabel>(prefab, "TitleLabel");
		box.acceptButton1 = Host.Child(prefab, "Button1");
		box.acceptButton2 = Host.Child(prefab, "Button2");
		box.title = Host.Child(prefab, "Title");
		// The as-cast succeeds only when T is UIConfirmationBoxWithSprite, so only the reward box
		// gets armory and atlas sprites.
		UIConfirmationBoxWithSprite withSprite = box as UIConfirmationBoxWithSprite;
		if (withSprite != null) {
			withSprite.armorySprite = Child<UISprite>(prefab, "Armory");
			withSprite.atlasSprite = Child<UISprite>(prefab, "Atlas");
		}
		return prefab;
	}

	/// <summary>The game started and at the title, with the tournament's dialogs in place; the player
	/// signed in on an earlier start, so the start's silent sign-in succeeds.</summary>
	public static void StartGame() {
		PlatformSignIn.SignIn(true);
		Assert(Host.StartGame(Host.NewSaveFolder()));
		WaitForLoad("Title");
		Singleton<WindowManager>.Instance.uiMaskPrefab = Prefab("Mask");
		Singleton<UIManager>.Instance.confirmBoxPrefab = ConfirmBox<UIConfirmationBox>();

		GameObject shop = Prefab("MoneyShop");
		shop.AddComponent<UIDialogBox>();
		livesDialogPrefab = Prefab("TournamentLives");
		livesDialogPrefab.AddComponent<TournamentLivesDialog>().moneyShopUI = shop;
		// The shop holds one product, SKU1, whose amount and price labels the tests read as +3 and
		// 200.
		TournamentLivesButton sku1 = Child<TournamentLivesButton>(livesDialogPrefab, "Sku1");
		sku1.skuName = TournamentManager.TournamentSku.SKU1;
		sku1.amountLabel = Child<UILabel>(sku1.gameObject, "Amount");
		sku1.priceLabel = Child<UILabel>(sku1.gameObject, "Price");

		GameObject pausePrefab = Prefab("PauseScreen");
		PauseScreen pause = pausePrefab.AddComponent<PauseScreen>();
		pause.objectiveLabel = Child<UILabel>(pausePrefab, "Objective");
		pause.titleLabel = Child<UILabel>(pausePrefab, "Title");
		pause.objectiveIcon = Child<UISprite>(pausePrefab, "Icon");
		pause.restartButton = Host.Child(pausePrefab, "Restart");
		Singleton<HUDManager>.Instance.pauseScreenPrefab = pausePrefab;

		TournamentManager tournament = Singleton<TournamentManager>.Instance;
		GameObject continuePrefab = Prefab("TournamentContinue");
		TournamentContinueDialog continueDialog = continuePrefab.AddComponent<TournamentContinueDialog>();
		// The continue offer counts down from ten seconds and, like the complete and start
		// dialogs, opens the shared lives shop.
		continueDialog.maxContinueSeconds = 10;
		continueDialog.moreLivesDialogBox = livesDialogPrefab;
		continueDialog.cost = Child<UILabel>(continuePrefab, "Cost");
		continueDialog.filledSprite = Child<UISprite>(continuePrefab, "Timer");
		tournament.continueDialogPrefab = continuePrefab;

		GameObject completePrefab = Prefab("TournamentComplete");
		TournamentCompleteDialog complete = completePrefab.AddComponent<TournamentCompleteDialog>();
		complete.moreLivesDialogBox = livesDialogPrefab;
		complete.nextRewardObject = Host.Child(completePrefab, "NextReward");
		complete.nextRewardSprite = Child<UISprite>(complete.nextRewardObject, "Sprite");
		complete.nextRewardCost = Child<UILabel>(complete.nextRewardObject, "Cost");
		// The complete dialog shows the last score together with a new-record marker.
		ShowTournamentScore score = Child<ShowTournamentScore>(completePrefab, "Score");
		score.scoreType = ShowTournamentScore.ScoreType.LastScore;
		score.tournamentScoreLabel = score.gameObject.AddComponent<UILabel>();
		score.newRecord = Host.Child(completePrefab, "NewRecord");
		tournament.restartDialogPrefab = completePrefab;

		// Reward dialogs use the box with sprites, so the awarded item's armory sprite can be
		// checked.
		tournament.gotRewardDialogPrefab = ConfirmBox<UIConfirmationBoxWithSprite>();

		// Every level name MasterOfUnlocking knows loads BuildLevel, so a run can go to whichever
		// level comes next.
		EngineHost.RegisterScene("Tournament", BuildTournamentScene);
		foreach (string level in Singleton<MasterOfUnlocking>.Instance.GetAllLevelNames()) {
			EngineHost.RegisterScene(level, BuildLevel);
		}
	}

	/// <summary>A level as far as the tournament needs it: its camera and the knight's objective tracker.</summary>
	static void BuildLevel() {
		// The tags matter: CollectCoins finds the knight by the Player tag, and the camera is
		// tagged MainCamera.
		GameObject camera = new GameObject("Main Camera");
		camera.tag = "MainCamera";
		camera.AddComponent<Camera>();
		GameObject knight = new GameObject("Knight");
		knight.tag = "Player";
		knight.AddComponent<TrackObjectives>();
	}

	/// <summary>The knight dies, as KnightMotion.Die tells the progression.</summary>
	public static void Die() {
		// PlayerDeath comes before ResetLevel, and the two frames after them let the continue
		// offer be up when Die returns.
		Singleton<GameProgression>.Instance.PlayerDeath(Vector3.zero, HitRecord.HitType.Enemy);
		Singleton<GameProgression>.Instance.ResetLevel();
		EngineHost.RunFrames(2);
	}

	/// <summary>The knight picks up coins in the current level.</summary>
	public static void CollectCoins(int coins) {
		// Needs a Player-tagged object loaded, or the SendMessage call fails on null. Each coin is
		// one ReceivedHit message to the knight's components; zero or fewer coins sends none.
		GameObject knight = GameObject.FindWithTag("Player");
		for (int i = 0; i < coins; i++) {
			knight.SendMessage("ReceivedHit", HitRecord.HitType.Coin);
		}
	}

	/// <summary>The Tournament scene: the start dialog with its panels.</summary>
	static void BuildTournamentScene() {
		// The root stays inactive while its components are wired, so their Awake and OnEnable run
		// only at SetActive(true), with every field already set.
		GameObject root = new GameObject("TournamentStart");
		root.SetActive(false);
		root.AddComponent<UIPanel>();
		TournamentStartDialog start = root.AddComponent<TournamentStartDialog>();
		start.moreLivesDialogBox = livesDialogPrefab;
		start.warningParent = Host.Child(root, "Warning");
		start.warningLabel = Child<UILabel>(start.warningParent, "WarningLabel");
		start.leaderboardObject = Host.Child(root, "Leaderboard");
		start.nextRewardObject = Host.Child(root, "NextReward");
		start.nextRewardSprite = Child<UISprite>(start.nextRewardObject, "Sprite");
		start.nextRewardCost = Child<UILabel>(start.nextRewardObject, "Cost");
		ShowTournamentLives lives = Child<ShowTournamentLives>(root, "Lives");
		lives.tournamentLivesLabel = lives.gameObject.AddComponent<UILabel>();
		foreach (ShowTournamentScore.ScoreType type in new[] { ShowTournamentScore.ScoreType.LastScore, ShowTournamentScore.ScoreType.BestScore }) {
			// The score children are named after their type, LastScore and BestScore, which is how
			// Label finds them; the Lives and Rank children work the same way.
			ShowTournamentScore score = Child<ShowTournamentScore>(root, type.ToString());
			score.scoreType = type;
			score.tournamentScoreLabel = score.gameObject.AddComponent<UILabel>();
		}
		ShowTournamentRank rank = Child<ShowTournamentRank>(root, "Rank");
		rank.rankLabel = rank.gameObject.AddComponent<UILabel>();
		root.SetActive(true);
	}

	/// <summary>Goes to a scene through the button the map and title hold, and waits for it.</summary>
	public static void ClickTournamentButton() {
		GameObject button = new GameObject("TournamentButton");
		button.AddComponent<BoxCollider>();
		button.AddComponent<GoToLevelButton>().namedLevel = GoToLevelButton.NamedLevel.Tournament;
		Singleton<ClickFocusManager>.Instance.ClearClickFocus();
		button.SendMessage("OnClick");
		WaitForLoad("Tournament");
	}

	/// <summary>Runs frames until the scene is loaded and ready, tapping to start a gameplay level.</summary>
	public static void WaitForLoad(string scene) {
		// One frame runs before the name check. When the name already matches, as after a continue
		// replays the same level, the check passes at once and the tap loop does the waiting: it
		// holds mouse 0 for one frame at a time, up to 300 frames, while a load is in progress.
		EngineHost.RunFrame();
		Assert(EngineHost.RunUntil(() => Application.loadedLevelName == scene, 300));
		for (int i = 0; i < 300 && Singleton<GameProgression>.Instance.LoadInProgress(); i++) {
			Input.Set("mouse 0", true);
			EngineHost.RunFrame();
			Input.Set("mouse 0", false);
		}
		Assert(!Singleton<GameProgression>.Instance.LoadInProgress());
	}

	public static string Label(string name) {
		// GameObject.Find returns only active objects and null otherwise, so a missing or inactive
		// name throws here.
		return GameObject.Find(name).GetComponent<UILabel>().text;
	}

	/// <summary>
	/// Returns the dialog of type T that WindowManager reports on top, or null when none is, which
	/// the tests use to assert a dialog is absent.
	/// </summary>
	public static T Top<T>() where T : UIDialogBox {
		foreach (T dialog in Object.FindObjectsOfType(typeof(T))) {
			if (Singleton<WindowManager>.Instance.IsDialogTop(dialog)) {
				return dialog;
			}
		}
		return null;
	}

	/// <summary>
	/// The Xunit namespace is not imported in this file, so the call is fully qualified.
	/// </summary>
	static void Assert(bool condition) {
		Xunit.Assert.True(condition);
	}
}
