// Stand-in for the platform's achievements service: progress is kept in memory; an achievement at
// 100% progress is unlocked.
using System.Collections.Generic;

public static class PlatformAchievements {
	private static Dictionary<string, float> progress = new Dictionary<string, float>();
	private static HashSet<string> unlocked = new HashSet<string>();

	public static bool Shown { get; private set; }

	public static void SetProgress(string id, float percent) {
		float old;
		if (!progress.TryGetValue(id, out old) || percent > old) {
			progress[id] = percent;
		}
		if (percent >= 100f) {
			unlocked.Add(id);
		}
	}

	public static bool IsUnlocked(string id) {
		return unlocked.Contains(id);
	}

	public static List<string> Unlocked {
		get { return new List<string>(unlocked); }
	}

	public static float GetProgress(string id) {
		float value;
		return progress.TryGetValue(id, out value) ? value : 0f;
	}

	public static void Show() {
		Shown = true;
	}

	public static void Reset() {
		progress.Clear();
		unlocked.Clear();
		Shown = false;
	}
}
