using System;
using System.Reflection;
using UnityEngine;
using L = LevelSelectParams.LevelType;

/// <summary>
/// The scenes and prefabs the title, map and level-start jobs need, built as the engine's scenes
/// and prefabs would hold them. Prefabs sit under a kept, inactive root, so they never run.
/// </summary>
static class MapScenes {
	static GameObject prefabRoot;

	public static GameObject Prefab(string name, params Type[] components) {
		if (prefabRoot == null) {
			prefabRoot = new GameObject("Prefabs");
			UnityEngine.Object.DontDestroyOnLoad(prefabRoot);
			prefabRoot.SetActive(false);
		}
		return Host.Child(prefabRoot, name, components);
	}

	public static T Add<T>(GameObject parent, string name) where T : Component {
		return Host.Child(parent, name, typeof(T)).GetComponent<T>();
	}

	/// <summary>Gives every unset GameObject, label, sprite and texture field of c a child of its own.</summary>
	public static T Fill<T>(T c) where T : Component {
		foreach (FieldInfo f in c.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public)) {
			if (f.GetValue(c) as UnityEngine.Object != null) {
				continue;
			}
			if (f.FieldType == typeof(GameObject)) {
				f.SetValue(c, Host.Child(c.gameObject, f.Name));
			} else if (f.FieldType == typeof(UILabel) || f.FieldType == typeof(UISprite) || f.FieldType == typeof(UITexture)) {
				f.SetValue(c, Host.Child(c.gameObject, f.Name, f.FieldType).GetComponent(f.FieldType));
			}
		}
		return c;
	}

	/// <summary>A scene object with T, its fields set (as the scene file holds them) before it wakes.</summary>
	public static T Scene<T>(string name, Action<T> setup) where T : Component {
		GameObject go = new GameObject(name);
		go.SetActive(false);
		setup(go.AddComponent<T>());
		go.SetActive(true);
		return go.GetComponent<T>();
	}

	/// <summary>A confirmation box prefab of type T (UIConfirmationBox or a subclass).</summary>
	public static GameObject ConfirmBox<T>(string name) where T : UIConfirmationBox {
		GameObject go = Prefab(name, typeof(UIPanel), typeof(T));
		Fill(go.GetComponent<T>());
		return go;
	}

	/// <summary>
	/// The prefab DebugController instantiates: the managers that live through the whole game, with
	/// the prefabs the inspector gives them.
	/// </summary>
	public static GameObject GlobalSingletons() {
		GameObject go = Prefab("Global Singletons", typeof(PersistentObject), typeof(UIManager), typeof(WindowManager), typeof(DailyRewardManager), typeof(MusicController));
		go.GetComponent<MusicController>().world1Music = new AudioClip { name = "World 1 Music" };
		UIManager ui = go.GetComponent<UIManager>();
		go.GetComponent<WindowManager>().uiMaskPrefab = Prefab("UI Mask", typeof(UIPanel));
		ui.confirmBoxPrefab = ConfirmBox<UIConfirmationBox>("Confirm Box");
		go.GetComponent<DailyRewardManager>().dailyRewardConfirmBoxPrefab = ConfirmBox<UIDailyRewardConfirmationBox>("Daily Reward Box");
		return go;
	}

	/// <summary>
	/// Starts the game (booted by the caller, which then built its prefabs) from the Startup scene,
	/// its DebugController bringing the global singletons, with the other scenes registered; runs
	/// until the title's load is done.
	/// </summary>
	public static bool StartGame(params (string, Action)[] scenes) {
		return StartGame(GlobalSingletons(), scenes);
	}

	static bool StartGame(GameObject singletons, (string, Action)[] scenes) {
		EngineHost.RegisterScene("Startup", () => {
			Scene<DebugController>("Debug", d => d.globalSingletonsPrefab = singletons);
			new GameObject("Startup").AddComponent<Startup>();
		});
		foreach ((string name, Action builder) in scenes) {
			EngineHost.RegisterScene(name, builder);
		}
		EngineHost.LoadFirstScene("Startup");
		return EngineHost.RunUntil(() => Application.loadedLevelName == "Title" && !Singleton<GameProgression>.Instance.LoadInProgress(), 600);
	}

	// ---- the level-select map ----
	public static GameObject levelButton, gateButton, constructionButton, tournamentButton, gateNode, mapUI;
	public static GameObject emailDialog, questRewardDialog, earnedCoinsDialog;

	/// <summary>The map's prefabs, and the level-start, loading and unlock screens UIManager shows.</summary>
	public static void MapPrefabs(UIManager ui) {
		levelButton = Prefab("Level Button", typeof(BoxCollider), typeof(LevelSelectLevelButtonLevel), typeof(LevelSelectButtonMarker));
		LevelSelectLevelButtonLevel level = Fill(levelButton.GetComponent<LevelSelectLevelButtonLevel>());
		level.quests = new[] { Add<UISprite>(levelButton, "Quest1"), Add<UISprite>(levelButton, "Quest2") };
		level.questOnSpriteName = "questOn";
		level.questOffSpriteName = "questOff";
		level.completeAnimation = Fill(Add<LevelSelectButtonUnlockAnimation>(levelButton, "Complete FX"));
		level.animateOpen = Fill(Add<LevelSelectButtonUnlockAnimation>(levelButton, "Open FX"));
		gateButton = Prefab("Gate Button", typeof(BoxCollider), typeof(LevelSelectLevelButtonGate));
		LevelSelectLevelButtonGate gate = Fill(gateButton.GetComponent<LevelSelectLevelButtonGate>());
		gate.animateOpen = Fill(Add<LevelSelectButtonUnlockAnimation>(gateButton, "Open FX"));
		constructionButton = Prefab("Construction Button", typeof(BoxCollider), typeof(LevelSelectLevelButtonConstruction));
		tournamentButton = Prefab("Tournament Button", typeof(BoxCollider), typeof(LevelSelectLevelButtonTournament));
		gateNode = Prefab("Gate Node", typeof(LevelSelectParams));
		gateNode.GetComponent<LevelSelectParams>().levelType = L.Gate;
		gateNode.GetComponent<LevelSelectParams>().levelButtonPrefab = gateButton;
		mapUI = Prefab("Level Select UI", typeof(LevelSelectUIController));
		mapUI.GetComponent<LevelSelectUIController>().worldUIRoots = new[] { Host.Child(mapUI, "World 1"), Host.Child(mapUI, "World 2") };
		emailDialog = Prefab("Email", typeof(UIPanel), typeof(EmailDialogBox));
		Fill(emailDialog.GetComponent<EmailDialogBox>());
		questRewardDialog = ConfirmBox<UIDailyRewardConfirmationBox>("Quest Reward Box");
		earnedCoinsDialog = ConfirmBox<UIEarnedCoinsConfirmationBox>("Free Coins Box");

		ui.levelStartPrefab = Prefab("Level Start", typeof(UIPanel), typeof(UILevelStartSelectionManager), typeof(LevelSelectScreen));
		LevelSelectScreen start = Fill(ui.levelStartPrefab.GetComponent<LevelSelectScreen>());
		start.stars = new UILevelStartSelection[4];
		for (int i = 0; i < start.stars.Length; i++) {
			start.stars[i] = Fill(Add<UILevelStartSelection>(ui.levelStartPrefab, "Crest" + i));
			start.stars[i].crestSprite = Add<UISprite>(start.stars[i].gameObject, "Crest");
		}
		// Each crest takes the pad's focus, left to right; Jump on it presses Accept.
		GameObject accept = Host.Child(ui.levelStartPrefab, "Accept", typeof(BoxCollider), typeof(UIDialogBoxButton));
		accept.GetComponent<UIDialogBoxButton>().dialogBox = start;
		for (int i = 0; i < start.stars.Length; i++) {
			LevelSelectFocusOnLevelStart crest = start.stars[i].gameObject.AddComponent<LevelSelectFocusOnLevelStart>();
			crest.manager = ui.levelStartPrefab.GetComponent<UILevelStartSelectionManager>();
			crest.selection = start.stars[i];
			crest.accept = accept;
			crest.parentDialog = start;
			if (i > 0) {
				crest.focusLeft = start.stars[i - 1].GetComponent<Focusable>();
				crest.focusLeft.focusRight = crest;
			}
		}
		ui.levelLoadingPrefab = Prefab("Level Loading", typeof(UILabel));
		ui.levelReadyPrefab = Prefab("Level Ready", typeof(UILabel));
		ui.unlockFullGamePrefab = Prefab("Unlock Full Game", typeof(UIPanel), typeof(UIUnlockFullGameScreen));
		Fill(ui.unlockFullGamePrefab.GetComponent<UIUnlockFullGameScreen>());
	}

	/// <summary>
	/// One map node: (level name, world, type), named so the map's natural order is the list's order.
	/// </summary>
	public static readonly (string, int, L)[] Nodes = {
		("Get Yourself Learned Part 1", 0, L.Level),
		("Get Yourself Learned Part 2", 0, L.Level),
		("EasySpeed", 0, L.Level),
		("KnightmareTraining", 0, L.Knightmare),
		("HeadScratcher", 0, L.Level),
		("CloudHopper", 1, L.Level),
		("SkyHigh", 1, L.Level),
		("RotatingFloor", 1, L.Level),
		("WorldBuilding", 1, L.Construction),
		("Tournament", 0, L.Tournament),
	};

	/// <summary>The LevelSelect scene: the manager holding the map's camera, the map and its prompts.</summary>
	public static void LevelSelectScene() {
		GameObject root = new GameObject("Level Select");
		root.SetActive(false);
		GameObject camera = Host.Child(root, "Main Camera", typeof(Camera));
		camera.tag = "MainCamera";
		camera.transform.position = new Vector3(0, 0, -10);
		LevelSelectManager manager = root.AddComponent<LevelSelectManager>();
		manager.levelSelectUIPrefab = mapUI;
		manager.emailManager = root.AddComponent<EmailManager>();
		manager.emailManager.latestEmailDialog = emailDialog;
		manager.emailManager.attachmentTextures = new[] { new Texture2D(64, 64) { name = "emailAttachmentHat" } };
		manager.rewardManager = root.AddComponent<RewardManager>();
		manager.rewardManager.gotRewardDialogPrefab = questRewardDialog;
		manager.freeOffersManager = root.AddComponent<FreeOffersManager>();
		manager.freeOffersManager.earnedFreeCoinsDialogPrefab = earnedCoinsDialog;
		CameraDrag drag = Add<CameraDrag>(root, "Map");
		LevelSelectWorld world = Add<LevelSelectWorld>(drag.gameObject, "World");
		world.cameraDrag = drag;
		world.gateNodePrefab = gateNode;
		world.animateLineTime = 1f;
		world.trail = Add<LineRenderer>(root, "Trail");
		world.trailOverlay = Add<LineRenderer>(root, "Trail Overlay");
		manager.world = world;
		for (int i = 0; i < Nodes.Length; i++) {
			(string name, int worldIndex, L type) = Nodes[i];
			LevelSelectParams node = Host.Child(world.gameObject, "Node" + (i + 1), typeof(LevelSelectParams)).GetComponent<LevelSelectParams>();
			node.transform.localPosition = new Vector3(i * 2f, (i % 2) * 1f, 0f);
			node.levelName = name;
			node.uiTitleText = name;
			node.world = worldIndex;
			node.levelType = type;
			node.levelButtonPrefab = type == L.Construction ? constructionButton :
				type == L.Tournament ? tournamentButton : levelButton;
		}
		root.SetActive(true);
	}

	/// <summary>
	/// The map as a pad or TV remote drives it: the input, the first three level nodes taking focus
	/// (a locked one hands it on to the map's menu), and the bridge between the map and that menu.
	/// </summary>
	public static void PadMapScene() {
		LevelSelectScene();
		new GameObject("Input", typeof(TouchController));
		LevelSelectManager manager = UnityEngine.Object.FindObjectOfType<LevelSelectManager>();
		Focusable menu = Add<Focusable>(manager.gameObject, "Map Menu");
		LevelSelectChangeSelectedLevel bridge = Add<LevelSelectChangeSelectedLevel>(manager.gameObject, "Map Focus");
		bridge.focusedByDefault = true;
		bridge.focusDown = menu;
		bridge.uiFocusTarget = menu;
		menu.focusUp = bridge;
		LevelSelectFocusOnUI toMenu = Add<LevelSelectFocusOnUI>(manager.gameObject, "Locked Level Focus");
		FocusableLevelButton previous = null;
		for (int i = 1; i <= 3; i++) {
			FocusableLevelButton node = manager.world.transform.Find("Node" + i).gameObject.AddComponent<FocusableLevelButton>();
			node.backupUIFocus = toMenu;
			node.focusLeft = previous;
			if (previous != null) {
				previous.focusRight = node;
			}
			previous = node;
		}
	}

	/// <summary>Pushes a pad axis for two frames, then lets go.</summary>
	public static void Push(string axis, float value) {
		Input.SetAxis(axis, value);
		EngineHost.RunFrames(2);
		Input.SetAxis(axis, 0f);
		EngineHost.RunFrames(2);
	}

	/// <summary>Presses a pad button for a frame, then lets go.</summary>
	public static void Press(string button) {
		Input.Set(button, true);
		EngineHost.RunFrame();
		Input.Set(button, false);
		EngineHost.RunFrame();
	}

	/// <summary>Boots, builds the prefabs and starts the game with the Title and LevelSelect scenes and the given ones.</summary>
	public static void StartWithMap(string save, params (string, Action)[] scenes) {
		Host.Boot(save);
		GameObject singletons = GlobalSingletons();
		MapPrefabs(singletons.GetComponent<UIManager>());
		(string, Action)[] all = new (string, Action)[scenes.Length + 2];
		all[0] = ("Title", () => { });
		all[1] = ("LevelSelect", LevelSelectScene);
		Array.Copy(scenes, 0, all, 2, scenes.Length);
		if (!StartGame(singletons, all)) {
			throw new Exception("the title was not reached");
		}
	}

	/// <summary>Goes to the map and runs until it is shown.</summary>
	public static void GoToMap() {
		Singleton<GameProgression>.Instance.GoToLevelSelect();
		EngineHost.RunUntil(() => Singleton<GameProgression>.Instance.GetCurrentLevel() == "LevelSelect" && !Singleton<GameProgression>.Instance.LoadInProgress(), 600);
		EngineHost.RunFrames(3);
	}

	/// <summary>A cutscene scene: after its delay it goes on to the pending level.</summary>
	public static void CutsceneScene() {
		new GameObject("Cutscene", typeof(GoToPendingLevel)).GetComponent<GoToPendingLevel>().delay = 3f;
	}

	/// <summary>A gameplay level: its camera and its HUD.</summary>
	public static void LevelScene() {
		GameObject camera = new GameObject("Main Camera", typeof(Camera));
		camera.tag = "MainCamera";
		GameObject hud = new GameObject("HUD");
		hud.SetActive(false);
		hud.AddComponent<HUDManager>().hudRoot = Host.Child(hud, "HUD Root");
		hud.SetActive(true);
	}

	/// <summary>Leaves for the title and comes back to the map (shown again, not loaded).</summary>
	public static void Reenter() {
		Singleton<GameProgression>.Instance.GoToTitle();
		EngineHost.RunUntil(() => Application.loadedLevelName == "Title" && !Singleton<GameProgression>.Instance.LoadInProgress(), 600);
		GoToMap();
	}

	/// <summary>Closes the prompt on top, if any, with its first button.</summary>
	public static void DismissPrompts() {
		UIDialogBox top = Top<UIDialogBox>();
		if (top != null && Singleton<WindowManager>.Instance.IsDialogTop(top)) {
			top.Accept(0);
		}
	}

	/// <summary>The last active T under the UI root: the dialog on top.</summary>
	public static T Top<T>() where T : Component {
		T[] all = Singleton<UIManager>.Instance.GetRoot().GetComponentsInChildren<T>();
		return all.Length > 0 ? all[all.Length - 1] : null;
	}

	/// <summary>A tap on the screen, as the level-ready prompt waits for.</summary>
	public static void Tap() {
		Input.Set("mouse 0", true);
		EngineHost.RunFrame();
		Input.Set("mouse 0", false);
	}

	/// <summary>A clickable scene button with script T.</summary>
	public static T Button<T>(string name, Action<T> setup = null) where T : Component {
		GameObject go = new GameObject(name, typeof(BoxCollider));
		T c = go.AddComponent<T>();
		if (setup != null) {
			setup(c);
		}
		return c;
	}

	/// <summary>The button the map spawned for a node (the gate's when gate is set).</summary>
	public static LevelSelectLevelButton Button(string levelName, bool gate = false) {
		foreach (LevelSelectLevelButton b in Singleton<LevelSelectManager>.Instance.UIRoot.GetComponentsInChildren<LevelSelectLevelButton>(true)) {
			if (b.GetName() == levelName && (b is LevelSelectLevelButtonGate) == gate) {
				return b;
			}
		}
		return null;
	}
}
