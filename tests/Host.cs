using System;
using System.IO;
using UnityEngine;

// The engine's objects, clock and saves are shared: tests run one at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

/// <summary>The host's part for tests: a fresh engine on a save folder, and the game's log.</summary>
static class Host {
	public static string NewSaveFolder() {
		return Directory.CreateTempSubdirectory("game-test-").FullName;
	}

	/// <summary>A fresh launch: no language loaded, and the store and platform services remember nothing
	/// but the player's sign-in, which stays with the device.</summary>
	public static string Boot(string saveFolder = null) {
		saveFolder = saveFolder ?? NewSaveFolder();
		EngineHost.Boot(saveFolder);
		Localization.Load(new TextAsset(""));
		Unibiller.ResetForTest();
		Unibiller.RestartForTest(true);
		PlatformAchievements.Reset();
		PlatformLeaderboard.Reset();
		PlatformOfferWall.Clear();
		return saveFolder;
	}

	/// <summary>Starts the game as the player does: the Startup scene, frames until Title is loaded.
	/// beforeStart sets up the device and its store for this launch.</summary>
	public static bool StartGame(string saveFolder, Action beforeStart = null) {
		Boot(saveFolder);
		if (beforeStart != null) beforeStart();
		EngineHost.RegisterScene("Startup", () => new GameObject("Startup").AddComponent<Startup>());
		EngineHost.LoadFirstScene("Startup");
		return EngineHost.RunUntil(() => Application.loadedLevelName == "Title", 600);
	}

	/// <summary>A new object under parent with the given components, as a scene or prefab holds it.</summary>
	public static GameObject Child(GameObject parent, string name, params Type[] components) {
		GameObject go = new GameObject(name);
		go.transform.parent = parent.transform;
		foreach (Type t in components) {
			go.AddComponent(t);
		}
		return go;
	}

	public static StringWriter CaptureLog() {
		StringWriter log = new StringWriter();
		Console.SetOut(log);
		return log;
	}
}
