using System;
using UnityEngine;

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
		GameObject go = Child(prefabRoot, name, components);
		return go;
	}

	public static GameObject Child(GameObject parent, string name, params Type[] components) {
		GameObject go = new GameObject(name);
		go.transform.parent = parent.transform;
		foreach (Type t in components) {
			go.AddComponent(t);
		}
		return go;
	}

	static T Label<T>(GameObject parent, string name) where T : Component {
		return Child(parent, name, typeof(T)).GetComponent<T>();
	}

	/// <summary>A scene object with T, its fields set (as the scene file holds them) before it wakes.</summary>
	public static T Scene<T>(string name, Action<T> setup) where T : Component {
		GameObject go = new GameObject(name);
		go.SetActive(false);
		T c = go.AddComponent<T>();
		setup(c);
		go.SetActive(true);
		return c;
	}

	/// <summary>A confirmation box prefab of type T (UIConfirmationBox or a subclass).</summary>
	public static GameObject ConfirmBox<T>(string name) where T : UIConfirmationBox {
		GameObject go = Prefab(name, typeof(UIPanel), typeof(T));
		T box = go.GetComponent<T>();
		box.descriptionLabel = Label<UILabel>(go, "Description");
		box.acceptButton1 = Child(go, "Accept", typeof(BoxCollider));
		box.acceptLabel = Label<UILabel>(box.acceptButton1, "Label");
		box.acceptButton2 = Child(go, "Accept2", typeof(BoxCollider));
		box.accept2Label = Label<UILabel>(box.acceptButton2, "Label");
		box.title = Child(go, "Title");
		box.titleLabel = Label<UILabel>(box.title, "Label");
		UIDailyRewardConfirmationBox daily = box as UIDailyRewardConfirmationBox;
		if (daily != null) {
			daily.amountLabel = Label<UILabel>(go, "Amount");
		}
		UIEarnedCoinsConfirmationBox coins = box as UIEarnedCoinsConfirmationBox;
		if (coins != null) {
			coins.amountLabel = Label<UILabel>(go, "Amount");
		}
		return go;
	}

	/// <summary>
	/// The prefab DebugController instantiates: the managers that live through the whole game, with
	/// the prefabs the inspector gives them.
	/// </summary>
	public static GameObject GlobalSingletons() {
		GameObject go = Prefab("Global Singletons", typeof(PersistentObject), typeof(UIManager), typeof(WindowManager), typeof(DailyRewardManager));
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
		GameObject singletons = GlobalSingletons();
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
}
