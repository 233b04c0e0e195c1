using System;
using System.IO;
using UnityEngine;

/// <summary>
/// The start: does the engine host's part and no more. It starts the engine stand-in with the first
/// scene, "Startup", holding the object with the Startup script, runs frames until the Title scene
/// is loaded, and prints the log. The save folder is GAME_SAVE_DIR, else a folder in the user's home;
/// a second run continues the saved game.
/// </summary>
static class Program {
	static int Main() {
		string save = Environment.GetEnvironmentVariable("GAME_SAVE_DIR");
		if (string.IsNullOrEmpty(save)) {
			save = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".knight-game");
		}
		EngineHost.Boot(save);
		EngineHost.RegisterScene("Startup", () => new GameObject("Startup").AddComponent<Startup>());
		EngineHost.LoadFirstScene("Startup");
		bool title = EngineHost.RunUntil(() => Application.loadedLevelName == "Title", 600);
		// Lets the level's load finish (music, fade in) before quitting.
		EngineHost.RunUntil(() => !Singleton<GameProgression>.Instance.LoadInProgress(), 600);
		EngineHost.Quit();
		Console.WriteLine(title ? "Title scene loaded; save folder: " + save : "The Title scene was not reached.");
		return title && EngineHost.Errors.Count == 0 ? 0 : 1;
	}
}
