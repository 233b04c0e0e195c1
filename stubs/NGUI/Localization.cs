// Stand-in for the NGUI-style UI toolkit's Localization: the strings of the current language.
// A language file is a TextAsset of lines "Key = Value"; blank lines and lines starting with "//"
// are skipped, and "\n" in a value becomes a line break.
using System.Collections.Generic;
using UnityEngine;

public static class Localization {
	static readonly Dictionary<string, string> strings = new Dictionary<string, string>();

	// Replaces the current strings with those of the asset.
	public static void Load(TextAsset asset) {
		strings.Clear();
		foreach (string raw in asset.text.Split('\n')) {
			string line = raw.Trim();
			if (line.Length == 0 || line.StartsWith("//")) continue;
			int eq = line.IndexOf('=');
			if (eq < 0) continue;
			string key = line.Substring(0, eq).Trim();
			strings[key] = line.Substring(eq + 1).Trim().Replace("\\n", "\n");
		}
	}

	// The string for key in the loaded language, or the key itself when it has none.
	public static string Localize(string key) {
		string value;
		if (key != null && strings.TryGetValue(key, out value)) return value;
		return key;
	}
}
