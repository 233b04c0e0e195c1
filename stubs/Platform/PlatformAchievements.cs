// Stand-in for the platform's achievements service: an achievement reported at 100% progress is
// kept in memory as unlocked.
using System.Collections.Generic;

public static class PlatformAchievements {
	private static HashSet<string> unlocked = new HashSet<string>();

	public static void SetProgress(string id, float percent) {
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

	// The achievements' own screen: nothing to draw here.
	public static void Show() {
	}

	public static void Reset() {
		unlocked.Clear();
	}
}
