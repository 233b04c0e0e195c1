// Stand-in for the platform's game-services sign-in (Google Play games): no network; signing in
// always succeeds locally and records the player as signed in.
public static class PlatformSignIn {
	public const string LocalPlayerId = "local_player";

	public static bool SignedIn { get; private set; }

	public static bool SignIn(bool showUI) {
		SignedIn = true;
		return true;
	}

	public static void SignOut() {
		SignedIn = false;
	}

	/// <summary>The signed-in player's id, null when signed out.</summary>
	public static string PlayerId {
		get { return SignedIn ? LocalPlayerId : null; }
	}
}
