// Stand-in for the device the game runs on: its language setting and whether it is a TV box.
// The host sets them; a phone in English by default.
public static class PlatformDevice {
	public static string Locale = "en";
	public static bool IsTV;
}
