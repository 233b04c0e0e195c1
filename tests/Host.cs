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

	public static string Boot(string saveFolder = null) {
		saveFolder = saveFolder ?? NewSaveFolder();
		EngineHost.Boot(saveFolder);
		// A fresh launch has no language loaded until a LanguageSelector loads one.
		Localization.Load(new TextAsset(""));
		return saveFolder;
	}

	/// <summary>Starts the game as the player does: the Startup scene, frames until Title is loaded.</summary>
	public static bool StartGame(string saveFolder) {
		Boot(saveFolder);
		EngineHost.RegisterScene("Startup", () => new GameObject("Startup").AddComponent<Startup>());
		EngineHost.LoadFirstScene("Startup");
		return EngineHost.RunUntil(() => Application.loadedLevelName == "Title", 600);
	}

	public static StringWriter CaptureLog() {
		StringWriter log = new StringWriter();
		Console.SetOut(log);
		return log;
	}
}
