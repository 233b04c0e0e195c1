// Stand-in for the game engine's services (UnityEngine): the clock, the application and its scenes,
// saved preferences, resources, the log, the player's input (a state the host sets), the screen.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine {

	public static class Time {
		static float scaledDelta, fixedNow;
		static bool inFixed;
		static float frameTime;
		// Inside FixedUpdate the clock reads the fixed step's time, as the engine's does.
		public static float time { get { return inFixed ? fixedNow : frameTime; } private set { frameTime = value; } }
		public static float timeScale = 1f;
		public static float fixedDeltaTime = 0.02f;
		public static float maximumDeltaTime = 0.3333f;
		public static float unscaledDeltaTime { get; private set; }
		public static float realtimeSinceStartup { get; private set; }
		public static float timeSinceLevelLoad { get { return time - levelStart; } }
		public static int frameCount { get; private set; }
		public static float fixedTime { get { return fixedNow; } }
		public static float deltaTime { get { return inFixed ? fixedDeltaTime : scaledDelta; } }
		static float levelStart;

		internal static void Reset() {
			time = 0; timeScale = 1f; scaledDelta = 0; fixedNow = 0; realtimeSinceStartup = 0; frameCount = 0; levelStart = 0;
			unscaledDeltaTime = 0; inFixed = false;
		}
		internal static void BeginFrame(float dt) {
			frameCount++;
			unscaledDeltaTime = dt;
			realtimeSinceStartup += dt;
			scaledDelta = Math.Min(dt, maximumDeltaTime) * timeScale;
			time += scaledDelta;
		}
		internal static void BeginFixed() { inFixed = true; fixedNow += fixedDeltaTime; }
		internal static void EndFixed() { inFixed = false; }
		internal static void LevelLoaded() { levelStart = time; }
	}

	public enum ThreadPriority { Low, BelowNormal, Normal, High }
	public enum RuntimePlatform { Android }

	public static class Application {
		public static string loadedLevelName { get; private set; }
		public static int loadedLevel { get; private set; }
		public static string persistentDataPath { get; private set; }
		public static ThreadPriority backgroundLoadingPriority = ThreadPriority.Normal;
		public static bool isPlaying { get { return true; } }
		/// <summary>
		/// Always Android in this stub, whereas Unity reports the platform the game actually runs
		/// on.
		/// </summary>
		public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
		/// <summary>The links the game opened, for the host to read.</summary>
		public static readonly List<string> OpenedURLs = new List<string>();
		public static bool QuitRequested { get; private set; }

		internal static void Reset(string saveFolder) {
			persistentDataPath = saveFolder;
			Directory.CreateDirectory(saveFolder);
			loadedLevelName = ""; loadedLevel = 0; QuitRequested = false;
			OpenedURLs.Clear();
		}
		internal static void SetLevel(string name, int index) { loadedLevelName = name; loadedLevel = index; }
		public static void LoadLevel(string name) { EngineHost.RequestLoad(name, null); }
		public static AsyncOperation LoadLevelAsync(string name) {
			AsyncOperation op = new AsyncOperation();
			EngineHost.RequestLoad(name, op);
			return op;
		}
		public static void OpenURL(string url) { OpenedURLs.Add(url); Debug.Log("OpenURL: " + url); }
		public static void Quit() { QuitRequested = true; Debug.Log("Application.Quit"); }
		// No renderer: the shot is a blank placeholder image.
		public static void CaptureScreenshot(string fileName) {
			string path = Path.IsPathRooted(fileName) ? fileName : Path.Combine(persistentDataPath, fileName);
			File.WriteAllBytes(path, new Texture2D(1, 1).EncodeToPNG());
		}
	}

	/// <summary>Kept in memory, written as a file in the save folder by Save (and on quit).</summary>
	public static class PlayerPrefs {
		static Dictionary<string, object> values = new Dictionary<string, object>();
		static string FilePath { get { return Path.Combine(Application.persistentDataPath, "playerprefs.txt"); } }

		internal static void Reload() {
			values = new Dictionary<string, object>();
			if (!File.Exists(FilePath)) return;
			foreach (string line in File.ReadAllLines(FilePath)) {
				string[] parts = line.Split('\t');
				if (parts.Length != 3) continue;
				string key = Uri.UnescapeDataString(parts[0]), v = Uri.UnescapeDataString(parts[2]);
				if (parts[1] == "i") values[key] = int.Parse(v);
				else if (parts[1] == "f") values[key] = float.Parse(v, System.Globalization.CultureInfo.InvariantCulture);
				else values[key] = v;
			}
		}
		public static void Save() {
			File.WriteAllLines(FilePath, values.Select(p => Uri.EscapeDataString(p.Key) + "\t" +
				(p.Value is int ? "i" : p.Value is float ? "f" : "s") + "\t" +
				Uri.EscapeDataString(Convert.ToString(p.Value, System.Globalization.CultureInfo.InvariantCulture))));
		}
		public static bool HasKey(string key) { return values.ContainsKey(key); }
		public static void DeleteKey(string key) { values.Remove(key); }
		public static void DeleteAll() { values.Clear(); }
		public static void SetInt(string key, int value) { values[key] = value; }
		public static void SetFloat(string key, float value) { values[key] = value; }
		public static void SetString(string key, string value) { values[key] = value; }
		public static int GetInt(string key, int defaultValue = 0) { object v; return values.TryGetValue(key, out v) && v is int ? (int)v : defaultValue; }
		public static float GetFloat(string key, float defaultValue = 0f) { object v; return values.TryGetValue(key, out v) && v is float ? (float)v : defaultValue; }
		public static string GetString(string key, string defaultValue = "") { object v; return values.TryGetValue(key, out v) && v is string ? (string)v : defaultValue; }
	}

	public class TextAsset : Object {
		public TextAsset() { }
		public TextAsset(string text) { this.text = text; }
		public string text { get; internal set; }
		public byte[] bytes { get { return System.Text.Encoding.UTF8.GetBytes(text); } }
	}

	/// <summary>Reads TextAssets from the Resources folder copied beside the build output.</summary>
	public static class Resources {
		public static string Folder = Path.Combine(AppContext.BaseDirectory, "Resources");
		/// <summary>
		/// Only text files come back, as TextAsset, so Load&lt;T&gt; for any other type gives null,
		/// unlike Unity, which also loads textures, prefabs and other assets.
		/// </summary>
		public static Object Load(string path) {
			string dir = Path.Combine(Folder, Path.GetDirectoryName(path) ?? "");
			if (!Directory.Exists(dir)) return null;
			string file = Directory.GetFiles(dir).FirstOrDefault(f => Path.GetFileNameWithoutExtension(f) == Path.GetFileName(path));
			if (file == null) return null;
			return new TextAsset { name = Path.GetFileName(path), text = File.ReadAllText(file) };
		}
		public static T Load<T>(string path) where T : Object { return Load(path) as T; }
		/// <summary>
		/// Does nothing here, whereas Unity frees the asset from memory.
		/// </summary>
		public static void UnloadAsset(Object asset) { }
		public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation { done = true }; }
	}

	public static class Debug {
		public static bool isDebugBuild;
		public static void Log(object message) { Console.WriteLine(message); }
		public static void Log(object message, Object context) { Log(message); }
		public static void LogError(object message) { Console.WriteLine("Error: " + message); }
		public static void LogError(object message, Object context) { LogError(message); }
		public static void LogException(Exception e) { Console.WriteLine("Exception: " + e); }
		public static void DrawLine(Vector3 a, Vector3 b) { }
		public static void DrawLine(Vector3 a, Vector3 b, Color c) { }
		public static void DrawLine(Vector3 a, Vector3 b, Color c, float duration) { }
		public static void DrawRay(Vector3 a, Vector3 d) { }
		public static void DrawRay(Vector3 a, Vector3 d, Color c) { }
		public static void DrawRay(Vector3 a, Vector3 d, Color c, float duration) { }
	}

	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

	public struct Touch {
		public int fingerId;
		public Vector2 position;
		public Vector2 deltaPosition;
		public float deltaTime;
		public int tapCount;
		public TouchPhase phase;
	}

	/// <summary>The player's input: the host sets keys, buttons, axes, the mouse and touches.</summary>
	public static class Input {
		/// <summary>
		/// Keys, buttons and mouse buttons share these sets by name, and an unknown name reads
		/// false, whereas Unity throws for an unknown key or for a button or axis that is not set
		/// up.
		/// </summary>
		static readonly HashSet<string> held = new HashSet<string>(), down = new HashSet<string>(), up = new HashSet<string>();
		static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
		public static Vector3 mousePosition;
		public static List<Touch> touches = new List<Touch>();
		public static string[] joystickNames = new string[0];

		internal static void Reset() {
			held.Clear(); down.Clear(); up.Clear(); axes.Clear(); touches.Clear();
			mousePosition = Vector3.zero; joystickNames = new string[0];
		}
		internal static void EndFrame() { down.Clear(); up.Clear(); }

		/// <summary>Presses or releases a key, button ("Jump"), or mouse button ("mouse 0"); down and up last one frame.</summary>
		public static void Set(string name, bool pressed) {
			if (pressed && held.Add(name)) down.Add(name);
			if (!pressed && held.Remove(name)) up.Add(name);
		}
		public static void SetAxis(string name, float value) { axes[name] = value; }

		public static bool GetKey(string name) { return held.Contains(name); }
		public static bool GetKeyDown(string name) { return down.Contains(name); }
		public static bool GetKeyUp(string name) { return up.Contains(name); }
		public static bool GetButton(string name) { return held.Contains(name); }
		public static bool GetButtonDown(string name) { return down.Contains(name); }
		public static bool GetButtonUp(string name) { return up.Contains(name); }
		public static bool GetMouseButton(int b) { return held.Contains("mouse " + b); }
		public static bool GetMouseButtonDown(int b) { return down.Contains("mouse " + b); }
		public static bool GetMouseButtonUp(int b) { return up.Contains("mouse " + b); }
		/// <summary>
		/// Returns the value the host set, with no smoothing, and an unset axis gives 0 instead of
		/// Unity's exception.
		/// </summary>
		public static float GetAxis(string name) { float v; return axes.TryGetValue(name, out v) ? v : 0f; }
		/// <summary>
		/// Same as GetAxis here, whereas in Unity only GetAxisRaw skips the smoothing.
		/// </summary>
		public static float GetAxisRaw(string name) { return GetAxis(name); }
		public static bool anyKeyDown { get { return down.Count > 0; } }
		public static int touchCount { get { return touches.Count; } }
		public static Touch GetTouch(int i) { return touches[i]; }
		public static string[] GetJoystickNames() { return joystickNames; }
		public static void ResetInputAxes() { axes.Clear(); held.Clear(); down.Clear(); up.Clear(); }
	}

	public static class Screen {
		/// <summary>
		/// Fixed values the host may change, whereas Unity reports the real screen size and
		/// density.
		/// </summary>
		public static int width = 1280;
		public static int height = 720;
		public static float dpi = 160f;
	}

	public static class SystemInfo {
		public static string deviceModel = "Stand-in device";
		public static string graphicsDeviceName = "Stand-in graphics";
	}

}
