// Stand-in for the platform's game-services sign-in (Google Play games): no network. Signing in
// with the sign-in screen always succeeds; the silent sign-in (no screen) succeeds only for a
// player who did so before and has not signed out since, which it remembers in memory while it
// runs, across the host's launches as on one device.
public static class PlatformSignIn {
	public const string LocalPlayerId = "local_player";

	public static bool SignedIn { get; private set; }

	public static bool SignIn(bool showUI) {
		SignedIn = SignedIn || showUI;
		return SignedIn;
	}

	public static void SignOut() {
		SignedIn = false;
	}

	/// <summary>The signed-in player's id, null when signed out.</summary>
	public static string PlayerId {
		get { return SignedIn ? LocalPlayerId : null; }
	}
}
