using UnityEngine;
using JsonFx.Json;
using System.Collections.Generic;

/// <summary>
/// Every item the game knows (armory items and the tournament-lives SKUs), read from
/// Resources/Data/items in Awake, in file order.
/// </summary>
public class ItemDatabase : Singleton<ItemDatabase> {
	/// <summary>
	/// The attachable points come first: StoreManager indexes a five-slot table with them.
	/// </summary>
	public enum AttachPoint {
		Head,
		Body,
		Weapon,
		Shield,
		Trail,
		None
	}

	public class ItemInfo {
		public class AttachInfo {
			public AttachPoint attachPoint = AttachPoint.None;
			public bool includeInStore;
			public bool tournamentExclusive;
			public bool hatExclusive;
		}

		/// <summary>
		/// price in notes (-1: cannot be bought), amount granted (for SKUs).
		/// </summary>
		public class PriceInfo {
			public int price;
			public int amount;
		}

		public string name;
		public string sprite;
		public AttachInfo attachInfo;
		public PriceInfo priceInfo;
	}

	private class ItemCollection {
		public List<ItemInfo> items;
	}

	private List<ItemInfo> items = new List<ItemInfo>();
	private Dictionary<string, ItemInfo> lookup = new Dictionary<string, ItemInfo>();

	void Awake() {
		TextAsset dataFile = Resources.Load("Data/items") as TextAsset;
		if (dataFile == null) {
			Logger.Error("Item database not found!");
			return;
		}
		ItemCollection collection = new JsonReader(dataFile.text).Deserialize<ItemCollection>();
		if (collection != null && collection.items != null) {
			for (int i = 0; i < collection.items.Count; i++) {
				ItemInfo item = collection.items[i];
				if (item != null && item.name != null && !lookup.ContainsKey(item.name)) {
					items.Add(item);
					lookup[item.name] = item;
				}
			}
		}
		Logger.Log("Item Database loaded: " + items.Count + " items.");
	}

	/// <summary>
	/// Null for an unknown name.
	/// </summary>
	public ItemInfo Get(string itemName) {
		ItemInfo item = null;
		if (itemName != null) {
			lookup.TryGetValue(itemName, out item);
		}
		return item;
	}

	public string[] GetItemNames() {
		string[] names = new string[items.Count];
		for (int i = 0; i < items.Count; i++) {
			names[i] = items[i].name;
		}
		return names;
	}

	/// <summary>
	/// The price of the named item or SKU; null when unknown.
	/// </summary>
	public ItemInfo.PriceInfo GetPrice(string itemName) {
		ItemInfo item = Get(itemName);
		return item != null ? item.priceInfo : null;
	}
}
