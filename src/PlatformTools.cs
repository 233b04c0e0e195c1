/*
 * Base platform layer whose virtual methods supply default or empty behavior for sign-in,
 * leaderboards, achievements, sharing, store links and device checks. Subclasses override what
 * their platform supports. Instance creates one AndroidPlatformTools on first use, so callers
 * always reach that subclass through the base type. The class also holds tracking category and
 * action strings, a lighting-quality hook, and PostLoadOptimize, which gathers static meshes under
 * one root and batches them.
 */
using UnityEngine;

public class PlatformTools {
	public const string TRACKING_CATEGORY_LEVELS = "Levels";
	public const string TRACKING_ACTION_COMPLETED = "Completed";
	public const string TRACKING_ACTION_DIED = "Death";
	public const string TRACKING_ACTION_HITTYPE = "HitType";
	public const string TRACKING_CATEGORY_DEVICES = "Devices";
	public const string TRACKING_ACTION_CHECKIN = "Checkin";
	public const string TRACKING_CATEGORY_ACHIEVEMENTS = "Achievements";
	/// <summary>
	/// With volatile and the lock, the outer null check skips locking once the instance exists. The
	/// inner check stops two threads from both creating one.
	/// </summary>
	private static volatile PlatformTools _instance;
	private static object _lock = new object();
	public static PlatformTools Instance {
		get {
			if (_instance == null) {
				lock (_lock) {
					if (_instance == null) {
						Logger.Log("Created PlatformTools.");
						_instance = new AndroidPlatformTools();
					}
				}
			}
			return _instance;
		}
	}
	public virtual bool ShowOnScreenButtons() {
		return true;
	}
	public virtual void QuitGame() {}
	public virtual void StartupComplete() {}
	public virtual string GetLocale() {
		return "en";
	}
	public virtual string GetUserID() {
		return "0000000000000000000";
	}
	public virtual void SaveUserID(string id) {}
	/// <summary>
	/// The base class reports no player ID.
	/// </summary>
	public virtual string GetPlayerID() {
		return null;
	}
	public virtual void SignIn(bool forceUI) {}
	public virtual void SignOut() {}
	public virtual bool GetSignedIn() {
		return false;
	}
	public virtual void SubmitLeaderboardScore(int score, string leaderboardID) {}
	public virtual void ShowLeaderboard(string leaderboardID) {}
	public virtual void SetAchievementProgress(string name, float progress, bool silent) {}
	public virtual void ShowAchievements() {}
	public virtual void OpenExternalAppLink(string app) {}
	/// <summary>
	/// The follow, plus-one and like methods all go through this, so overriding it redirects all of
	/// them.
	/// </summary>
	public virtual void OpenURL(string url) {
		Application.OpenURL(url);
	}
	public virtual void GoToAppStore() {}
	public virtual void TwitterSendTweet(string tweet, string imagePath) {}
	public virtual void FacebookSendMessage(string message, string imagePath) {}
	public virtual void TwitterFollow() {
		OpenURL("https://twitter.com/examplestudio");
	}
	public virtual void GooglePlus1() {
		OpenURL("https://plus.google.com/000000000000000000000");
	}
	public virtual void FacebookLike() {
		OpenURL("https://www.facebook.com/pages/Wind-up-Knight/000000000000000");
	}
	public virtual void RefreshEarnedPoints() {}
	public virtual int GetEarnedPoints() {
		return 0;
	}
	public virtual void ClearEarnedPoints() {}
	public virtual void ShowFreeOffers() {}
	public virtual void TestGoalReached(string goalName) {}
	public virtual void ShowPlatform() {}
	/// <summary>
	/// Only Normal does anything here: it sets every Light in the scene to Auto render mode, while
	/// Simple leaves lights unchanged.
	/// </summary>
	public virtual void SetLightingQuality(LightingQuality quality) {
		if (quality == LightingQuality.Normal) {
			Light[] lights = Object.FindObjectsOfType(typeof(Light)) as Light[];
			for (int i = 0; i < lights.Length; i++) {
				lights[i].renderMode = LightRenderMode.Auto;
			}
		}
	}
	public virtual void PostLoadOptimize() {
		// Goes through Instance, so an override of SetLightingQuality in the created subclass is
		// used.
		Instance.SetLightingQuality(LightingQuality.Normal);
		GameObject[] staticMeshes = GameObjectUtil.CollectStaticMeshes();
		if (staticMeshes.Length > 0) {
			GameObject staticRoot = new GameObject("staticRoot");
			GameObject levelRoot = GameObject.FindWithTag("LevelRoot");
			// Without a LevelRoot, staticRoot stays at the top level of the scene.
			if (levelRoot) {
				staticRoot.transform.parent = levelRoot.transform;
				staticRoot.transform.localPosition = Vector3.zero;
				staticRoot.transform.localRotation = Quaternion.identity;
				staticRoot.transform.localScale = Vector3.one;
			}
			// World position is set after parenting, so staticRoot sits at world origin even under
			// a moved LevelRoot.
			staticRoot.transform.position = Vector3.zero;
			for (int i = 0; i < staticMeshes.Length; i++) {
				staticMeshes[i].transform.parent = staticRoot.transform;
			}
			// Combines the static meshes now under staticRoot into static batches.
			StaticBatchingUtility.Combine(staticRoot);
		}
	}
	public virtual bool IsLargeScreen() {
		float dpi = Screen.dpi;
		bool isLarge = false;
		if (dpi > 0f) {
			// Pixel diagonal divided by dpi gives inches: 1920x1080 at 320 dpi is about 2203
			// pixels, or 6.9 inches, which counts as large. A dpi of 0 (unknown) always reports
			// not large.
			float diagonalPixels = Mathf.Sqrt(Screen.width * Screen.width + Screen.height * Screen.height);
			float diagonalInches = diagonalPixels / dpi;
			isLarge = diagonalInches > 6f;
		}
		return isLarge;
	}
	public virtual bool IsTV() {
		return false;
	}
	public enum LightingQuality {
		Simple,
		Normal
	}
}
