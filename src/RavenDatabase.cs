/*
 * Loads a locale-specific JSON resource of short messages, grouped into named arrays, and serves
 * them to the UI along with avatar textures for each author. Awake must run before any lookup. It
 * fills the ravens dictionary, which is left empty on any read failure, and builds the avatar map
 * from the inspector list. GetSequence returns a whole "Main_N" array. GetRandom draws single
 * entries from an "Alt_N" array in a shuffled order kept per key. GetAvatarTexture prefers a
 * locale-suffixed avatar and falls back to the plain author entry.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using JsonFx.Json;

public class RavenDatabase : Singleton<RavenDatabase>
{
	[Serializable]
	public class RavenInfo
	{
		public string author;
		public string message;
		public bool isPromoted;
		public string retweetedBy;
	}

	[Serializable]
	public class AvatarLookup
	{
		public string author;
		public Texture2D texture;
	}

	private static readonly string SET_NAME = "Main";
	private static readonly string RANDOM_SET_NAME = "Alt";

	/// <summary>
	/// Highest level index of each book, compared in GetRandom: indices 1–3 map to book 1, 4–16 to
	/// book 2, 17–29 to book 3.
	/// </summary>
	private static readonly int BOOK_1_LEVEL_COUNT = 3;
	private static readonly int BOOK_2_LEVEL_COUNT = BOOK_1_LEVEL_COUNT + 13;
	private static readonly int BOOK_3_LEVEL_COUNT = BOOK_2_LEVEL_COUNT + 13;
	private static readonly int BOOK_4_LEVEL_COUNT = BOOK_4_LEVEL_COUNT + 13;

	private Dictionary<string, RavenInfo[]> ravens;

	private Dictionary<string, List<int>> randomRavenOrders = new Dictionary<string, List<int>>();

	public List<AvatarLookup> avatarTextures;
	private Dictionary<string, AvatarLookup> avatarLookup = new Dictionary<string, AvatarLookup>();

	public void Awake()
	{
		TextAsset ravenDatabase;

		// Load the proper raven database for the current locale
		if(PlatformTools.Instance.GetLocale() ==  "ja")
		{
			ravenDatabase = Resources.Load("Data/ravens_ja") as TextAsset;
		}
		else
		{
			ravenDatabase = Resources.Load("Data/ravens") as TextAsset;
		}
		
		// A missing resource or malformed JSON throws inside this block and leaves an empty
		// dictionary, so later lookups log "not found" and return null.
		try
		{
			var jsonString = ravenDatabase.text;
			var reader = new JsonReader(jsonString);
			ravens = reader.Deserialize<Dictionary<string, RavenInfo[]>>();

			Logger.Log("Raven Database loaded. ("+ravens.Count+" sequences)");
		}
		catch(Exception e)
		{
			Logger.Log(e);
			Logger.Log("Failed to read raven database, resetting...");
			ravens = new Dictionary<string, RavenInfo[]>();
		}

		Resources.UnloadAsset(ravenDatabase);
		ravenDatabase = null;

		// Convert to lookup table
		foreach(AvatarLookup avatar in avatarTextures)
		{
			avatarLookup[avatar.author] = avatar;
		}
	}

	public RavenInfo[] GetSequence(int index)
	{
		RavenInfo[] result = null;

		// E.g. index 5 looks up "Main_5"; the result is null when that key is absent.
		string key = SET_NAME + "_" + index;
		if(ravens.ContainsKey(key))
		{	
			result = ravens[key];
			Logger.Log("Raven set '"+key+"': "+result.Length+" entries.");
		}
		else
		{
			Logger.Log("Raven set '"+key+"' not found!");
		}

		return result;
	}

	public RavenInfo GetRandom(int index)
	{
		RavenInfo result = null;


		int book;

		if(index <= BOOK_1_LEVEL_COUNT)
		{
			book = 1;
		}
		else if(index <= BOOK_2_LEVEL_COUNT)
		{
			book = 2;
		}
		else if(index <= BOOK_3_LEVEL_COUNT)
		{
			book = 3;
		}
		else 
		{
			book = 4;
		}

		// E.g. index 10 falls in book 2 and reads "Alt_2"; any index above 29 reads "Alt_4".
		string key = RANDOM_SET_NAME + "_" + book;
		if(ravens.ContainsKey(key))
		{	
			RavenInfo[] set = ravens[key];

			Logger.Log("Raven set '"+key+"': "+set.Length+" entries.");

			List<int> order = null;

			bool isRandomSetExisting = randomRavenOrders.ContainsKey(key);

			// A new order is built on the first use of a key, or once every entry has been drawn,
			// so the removal below walks the whole set before a new order is made.
			if(isRandomSetExisting == false || 
				(isRandomSetExisting == true && randomRavenOrders[key].Count == 0))
			{
				order = Utils.RandomNonRepeatingValues(0, set.Length-1, set.Length);
				randomRavenOrders[key] = order;	
			}
			else
			{
				order = randomRavenOrders[key];
			}

			int entryIndex = order[0];
			order.RemoveAt(0);

			result = set[entryIndex];
		}
		else
		{
			Logger.Log("Raven set '"+key+"' not found!");
		}
		
		return result;
	}

	public Texture2D GetAvatarTexture(string author)
	{
		Texture2D result = null;

		string locale = PlatformTools.Instance.GetLocale();
		// E.g. author "Crow" under locale "ja" tries "Crow_ja" first, then "Crow", and returns
		// null if neither exists.
		string key = author+"_"+locale;
		if(avatarLookup.ContainsKey(key))
		{
			result = avatarLookup[key].texture;
		}
		else if(avatarLookup.ContainsKey(author) == true)
		{
			result = avatarLookup[author].texture;
		}

		return result;
	}
}
