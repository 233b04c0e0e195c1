// Stand-in for the platform's leaderboard service: submitted scores are kept in memory.
using System.Collections.Generic;

public static class PlatformLeaderboard {
	private static Dictionary<string, List<int>> scores = new Dictionary<string, List<int>>();

	/// <summary>The leaderboard last asked to be shown, null if none.</summary>
	public static string LastShown { get; private set; }

	public static void Submit(string leaderboardId, int score) {
		if (!scores.ContainsKey(leaderboardId)) {
			scores[leaderboardId] = new List<int>();
		}
		scores[leaderboardId].Add(score);
	}

	/// <summary>Every score submitted to the board, in order.</summary>
	public static List<int> GetScores(string leaderboardId) {
		return scores.ContainsKey(leaderboardId) ? new List<int>(scores[leaderboardId]) : new List<int>();
	}

	public static void Show(string leaderboardId) {
		LastShown = leaderboardId;
	}

	public static void Reset() {
		scores.Clear();
		LastShown = null;
	}
}
