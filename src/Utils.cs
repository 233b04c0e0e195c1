using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Small helpers shared by the scripts.
/// </summary>
public class Utils {
	/// <summary>
	/// Whole seconds since 1970-01-01 UTC.
	/// </summary>
	public static long TimeSinceEpoch() {
		return DateTimeOffset.UtcNow.ToUnixTimeSeconds();
	}

	/// <summary>
	/// Start (Unix seconds) of the term that holds now, terms being termLength seconds long and the
	/// first one starting at firstTermStart.
	/// </summary>
	public static long ComputeCurrentTermStart(long firstTermStart, long termLength) {
		long elapsed = TimeSinceEpoch() - firstTermStart;
		long terms = elapsed / termLength;
		if (elapsed < 0 && elapsed % termLength != 0) {
			terms--;
		}
		return firstTermStart + terms * termLength;
	}

	/// <summary>
	/// count distinct values from min to max (both included), in random order.
	/// </summary>
	public static List<int> RandomNonRepeatingValues(int min, int max, int count) {
		List<int> pool = new List<int>();
		for (int i = min; i <= max; i++) {
			pool.Add(i);
		}
		List<int> result = new List<int>();
		while (result.Count < count && pool.Count > 0) {
			int index = UnityEngine.Random.Range(0, pool.Count);
			result.Add(pool[index]);
			pool.RemoveAt(index);
		}
		return result;
	}

	/// <summary>
	/// Thousands grouped ("12,000"); zero is written "0".
	/// </summary>
	public static string FormatNumber(int number) {
		if (number == 0) {
			return "0";
		}
		return number.ToString("#,#");
	}

	/// <summary>
	/// Sizes the sprite to its own proportions, as large as fits in width x height.
	/// </summary>
	public static void FitSprite(UISprite sprite, int width, int height) {
		sprite.MakePixelPerfect();
		int spriteWidth = sprite.width;
		int spriteHeight = sprite.height;
		if (spriteWidth <= 0 || spriteHeight <= 0) {
			sprite.width = width;
			sprite.height = height;
			return;
		}
		float scale = Mathf.Min((float)width / spriteWidth, (float)height / spriteHeight);
		sprite.width = Mathf.RoundToInt(spriteWidth * scale);
		sprite.height = Mathf.RoundToInt(spriteHeight * scale);
	}

	/// <summary>
	/// Calls handler on root and its children; on every descendant when recursive, else only on the
	/// direct children.
	/// </summary>
	public static void IterateChildren(GameObject root, Action<GameObject> handler, bool recursive) {
		handler(root);
		foreach (Transform child in root.transform) {
			if (recursive) {
				IterateChildren(child.gameObject, handler, true);
			} else {
				handler(child.gameObject);
			}
		}
	}

	/// <summary>
	/// Removes the "|" line-split markers the game's labels use, for text that leaves the game.
	/// </summary>
	public static string StripSplitMarkers(string text) {
		if (text == null) {
			return null;
		}
		return text.Replace("|", "");
	}

	/// <summary>
	/// Waits on real time, so it also ends while Time.timeScale is 0.
	/// </summary>
	public static IEnumerator WaitForSecondsRealTime(float seconds) {
		float end = Time.realtimeSinceStartup + seconds;
		while (Time.realtimeSinceStartup < end) {
			yield return null;
		}
	}
}
