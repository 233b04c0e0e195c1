// Stand-in for the platform's leaderboard service: submitted scores are kept in memory, beside
// the other players' scores a test puts on the board; the player's rank counts from them.
using System.Collections.Generic;
using System.Linq;

public static class PlatformLeaderboard {
	private static Dictionary<string, List<int>> scores = new Dictionary<string, List<int>>();
	private static Dictionary<string, List<int>> others = new Dictionary<string, List<int>>();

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

	/// <summary>Another player's score on the board.</summary>
	public static void AddOtherPlayer(string leaderboardId, int score) {
		if (!others.ContainsKey(leaderboardId)) {
			others[leaderboardId] = new List<int>();
		}
		others[leaderboardId].Add(score);
	}

	/// <summary>The player's place on the board by best score (1 is first), 0 without a score.</summary>
	public static int GetRank(string leaderboardId) {
		List<int> mine = GetScores(leaderboardId);
		if (mine.Count == 0) {
			return 0;
		}
		int best = mine.Max();
		return 1 + (others.ContainsKey(leaderboardId) ? others[leaderboardId].Count(score => score > best) : 0);
	}

	public static void Show(string leaderboardId) {
		LastShown = leaderboardId;
	}

	public static void Reset() {
		scores.Clear();
		others.Clear();
		LastShown = null;
	}
}
