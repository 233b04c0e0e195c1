// Stand-in for the platform's social sharing (Twitter, Facebook): records the last message and
// image path handed to it.
public static class PlatformSharing {
	public static string LastNetwork { get; private set; }
	public static string LastMessage { get; private set; }
	public static string LastImagePath { get; private set; }

	public static void Share(string network, string message, string imagePath) {
		LastNetwork = network;
		LastMessage = message;
		LastImagePath = imagePath;
	}
}
