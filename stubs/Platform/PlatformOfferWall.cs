// Stand-in for the free-offers (offer wall) service: it holds the points earned by the player,
// starting at 0; only a test adds points, through AddPoints.
public static class PlatformOfferWall {
	public static int Points { get; private set; }

	public static void AddPoints(int points) {
		Points += points;
	}

	public static void Clear() {
		Points = 0;
	}

	// The offer wall's own screen: nothing to draw here.
	public static void Show() {
	}
}
