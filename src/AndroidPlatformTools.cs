using UnityEngine;

/// <summary>
/// The Android platform layer: sign-in, leaderboard, achievements, the free-offers wall and social
/// sharing go to the platform's services.
/// </summary>
public class AndroidPlatformTools : PlatformTools {
	public override void StartupComplete() {
		Logger.Log("Platform startup complete.");
	}

	/// <summary>
	/// On success every SignInManager in the scene gets "SignInComplete".
	/// </summary>
	public override void SignIn(bool forceUI) {
		if (PlatformSignIn.SignIn(forceUI)) {
			Object[] managers = Object.FindObjectsOfType(typeof(SignInManager));
			for (int i = 0; i < managers.Length; i++) {
				((SignInManager)managers[i]).SendMessage("SignInComplete", SendMessageOptions.DontRequireReceiver);
			}
		}
	}

	public override string GetLocale() {
		return PlatformDevice.Locale;
	}

	public override bool IsTV() {
		return PlatformDevice.IsTV;
	}

	public override void SignOut() {
		PlatformSignIn.SignOut();
	}

	public override bool GetSignedIn() {
		return PlatformSignIn.SignedIn;
	}

	public override string GetPlayerID() {
		return PlatformSignIn.PlayerId;
	}

	public override void SubmitLeaderboardScore(int score, string leaderboardID) {
		// Scores only count for a signed-in player.
		if (GetSignedIn()) {
			PlatformLeaderboard.Submit(leaderboardID, score);
			// The service answers with the player's new place on the tournament board.
			if (leaderboardID == TournamentManager.GetLeaderboardID()) {
				Singleton<TournamentManager>.Instance.SetTournamentRank(PlatformLeaderboard.GetRank(leaderboardID).ToString());
			}
		}
	}

	public override void ShowLeaderboard(string leaderboardID) {
		PlatformLeaderboard.Show(leaderboardID);
	}

	public override void SetAchievementProgress(string name, float progress, bool silent) {
		PlatformAchievements.SetProgress(name, progress);
	}

	public override void ShowAchievements() {
		PlatformAchievements.Show();
	}

	public override void RefreshEarnedPoints() {}

	public override int GetEarnedPoints() {
		return PlatformOfferWall.Points;
	}

	public override void ClearEarnedPoints() {
		PlatformOfferWall.Clear();
	}

	public override void ShowFreeOffers() {
		PlatformOfferWall.Show();
	}

	public override void TwitterSendTweet(string tweet, string imagePath) {
		PlatformSharing.Share("Twitter", tweet, imagePath);
	}

	public override void FacebookSendMessage(string message, string imagePath) {
		PlatformSharing.Share("Facebook", message, imagePath);
	}
}
