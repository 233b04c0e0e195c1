using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// The save: wallet, items, level grades and objectives, events, counts, settings, controller
/// mappings, tournament data, timestamps and the full-game unlock. Everything lives in PlayerPrefs
/// under keys starting "inv."; every change is written to disk at once while AllowSaves is true,
/// and otherwise when AllowSaves is set true again (the save is not written during gameplay).
/// </summary>
public class InventoryManager : Singleton<InventoryManager> {
	/// <summary>
	/// Better grades have lower values: LevelEnd replaces a stored grade by a new one that compares
	/// lower. Incomplete, the grade of a level never graded, is the highest. U, an ungraded run,
	/// is the default value (0) that results of other objectives keep.
	/// </summary>
	public enum LevelGrade {
		U,
		S,
		A,
		B,
		C,
		Incomplete
	}

	public enum SpecialEvents {
		NONE,
		RATE_ME_KEY,
		PUSH_LAST_CHANCE_UNLOCK,
		SPECIAL_OFFER_EXPIRED,
		TOURNAMENT_RULES,
		FOUND_A_HAT,
		DID_SOME_QUESTS,
		EMAIL_WELCOME,
		EMAIL_FOUND_A_HAT,
		EMAIL_DID_SOME_QUESTS
	}

	public enum Count {
		Bootups,
		LevelCompleted,
		ArmoryPurchases,
		TournamentPlays,
		TournamentFinished,
		EnemiesKilled
	}

	/// <summary>
	/// Values run from 0 to count-1 (the controller setup dialog casts indexes to them).
	/// </summary>
	public enum ConfigurableKey {
		Left,
		Right,
		Up,
		Down,
		Jump,
		Attack,
		Pause
	}

	private const string PREFIX = "inv.";
	private const string ITEMS_KEY = PREFIX + "items";

	/// <summary>
	/// Owned items; the value is whether the item is equipped.
	/// </summary>
	private Dictionary<string, bool> ownedItems;
	private bool allowSaves = true;
	private bool savePending;

	void Awake() {
		LoadItems();
	}

	public bool AllowSaves {
		get {
			return allowSaves;
		}
		set {
			allowSaves = value;
			if (allowSaves && savePending) {
				Save();
			}
		}
	}

	/// <summary>
	/// Writes the save now, or, while saves are not allowed, as soon as they are again.
	/// </summary>
	public void Save() {
		if (allowSaves) {
			PlayerPrefs.Save();
			savePending = false;
		} else {
			savePending = true;
		}
	}

	/// <summary>
	/// Erases the whole local save.
	/// </summary>
	public void Clear() {
		PlayerPrefs.DeleteAll();
		ownedItems = new Dictionary<string, bool>();
		PlayerPrefs.Save();
		savePending = false;
		Logger.Log("Inventory cleared.");
	}

	// Wallet ////
	public int GetWallet() {
		return PlayerPrefs.GetInt(PREFIX + "wallet", 0);
	}

	public void AddNotes(int amount) {
		PlayerPrefs.SetInt(PREFIX + "wallet", GetWallet() + amount);
		Save();
	}

	// Items ////
	private Dictionary<string, bool> Items {
		get {
			if (ownedItems == null) {
				LoadItems();
			}
			return ownedItems;
		}
	}

	private void LoadItems() {
		ownedItems = new Dictionary<string, bool>();
		string saved = PlayerPrefs.GetString(ITEMS_KEY, "");
		foreach (string entry in saved.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries)) {
			int split = entry.LastIndexOf('=');
			if (split > 0) {
				ownedItems[entry.Substring(0, split)] = entry.Substring(split + 1) == "1";
			}
		}
	}

	private void SaveItems() {
		List<string> entries = new List<string>();
		foreach (KeyValuePair<string, bool> item in Items) {
			entries.Add(item.Key + "=" + (item.Value ? "1" : "0"));
		}
		PlayerPrefs.SetString(ITEMS_KEY, string.Join(";", entries.ToArray()));
		Save();
	}

	/// <summary>
	/// Pays price notes from the wallet and owns the item (an owned item keeps its equipped state).
	/// False, and nothing changes, when the wallet holds less than price.
	/// </summary>
	public bool BuyItem(string itemName, int price) {
		if (price < 0 || GetWallet() < price) {
			return false;
		}
		if (price > 0) {
			PlayerPrefs.SetInt(PREFIX + "wallet", GetWallet() - price);
		}
		if (!Items.ContainsKey(itemName)) {
			Items[itemName] = false;
		}
		SaveItems();
		return true;
	}

	public bool GetOwned(string itemName) {
		return Items.ContainsKey(itemName);
	}

	public bool GetEquipped(string itemName) {
		bool equipped;
		return Items.TryGetValue(itemName, out equipped) && equipped;
	}

	/// <summary>
	/// Only owned items can be equipped; other names are ignored.
	/// </summary>
	public void SetEquipped(string itemName, bool equipped) {
		if (!Items.ContainsKey(itemName)) {
			Logger.Log("Can't equip " + itemName + ": not owned.");
			return;
		}
		Items[itemName] = equipped;
		SaveItems();
	}

	/// <summary>
	/// Every owned item, with whether it is equipped.
	/// </summary>
	public Dictionary<string, bool> GetOwnedItems() {
		return new Dictionary<string, bool>(Items);
	}

	/// <summary>
	/// Unequips every item that attaches where the given item does.
	/// </summary>
	public void UnequipAttachPoint(ItemDatabase.ItemInfo item) {
		if (item == null || item.attachInfo == null) {
			return;
		}
		foreach (string name in new List<string>(Items.Keys)) {
			ItemDatabase.ItemInfo owned = ItemDatabase.Instance.Get(name);
			if (owned != null && owned.attachInfo != null && owned.attachInfo.attachPoint == item.attachInfo.attachPoint) {
				Items[name] = false;
			}
		}
		SaveItems();
	}

	public void UnequipEverything() {
		foreach (string name in new List<string>(Items.Keys)) {
			Items[name] = false;
		}
		SaveItems();
	}

	// Levels ////
	public LevelGrade GetLevelGrade(string levelName) {
		return (LevelGrade)PlayerPrefs.GetInt(PREFIX + "grade." + levelName, (int)LevelGrade.Incomplete);
	}

	public void SetLevelGrade(string levelName, LevelGrade grade) {
		PlayerPrefs.SetInt(PREFIX + "grade." + levelName, (int)grade);
		Save();
	}

	public bool GetLevelObjectiveComplete(string levelName, ObjectivesManager.ObjectiveType objective) {
		return PlayerPrefs.GetInt(PREFIX + "objective." + levelName + "." + objective, 0) == 1;
	}

	public void SetLevelObjectiveComplete(string levelName, ObjectivesManager.ObjectiveType objective) {
		PlayerPrefs.SetInt(PREFIX + "objective." + levelName + "." + objective, 1);
		Save();
	}

	// Events ////
	public bool GetEvent(SpecialEvents specialEvent) {
		return GetEventString(specialEvent.ToString());
	}

	public void SetEvent(SpecialEvents specialEvent, bool value) {
		SetEventString(specialEvent.ToString(), value);
	}

	public bool GetEventString(string eventName) {
		return PlayerPrefs.GetInt(PREFIX + "event." + eventName, 0) == 1;
	}

	public void SetEventString(string eventName, bool value) {
		PlayerPrefs.SetInt(PREFIX + "event." + eventName, value ? 1 : 0);
		Save();
	}

	// Counts ////
	public int GetCount(Count count) {
		return PlayerPrefs.GetInt(PREFIX + "count." + count, 0);
	}

	public void IncrementCount(Count count) {
		PlayerPrefs.SetInt(PREFIX + "count." + count, GetCount(count) + 1);
		Save();
	}

	// Settings ////
	public bool GetMusicOn() {
		return PlayerPrefs.GetInt(PREFIX + "music", 1) == 1;
	}

	public void SetMusicOn(bool on) {
		PlayerPrefs.SetInt(PREFIX + "music", on ? 1 : 0);
		Save();
	}

	public bool GetSoundOn() {
		return PlayerPrefs.GetInt(PREFIX + "sound", 1) == 1;
	}

	public void SetSoundOn(bool on) {
		PlayerPrefs.SetInt(PREFIX + "sound", on ? 1 : 0);
		Save();
	}

	/// <summary>
	/// Checkpoints are on unless hardcore mode turned them off.
	/// </summary>
	public bool GetCheckpointsOn() {
		return PlayerPrefs.GetInt(PREFIX + "checkpoints", 1) == 1;
	}

	public void SetCheckpointsOn(bool on) {
		PlayerPrefs.SetInt(PREFIX + "checkpoints", on ? 1 : 0);
		Save();
	}

	// Controller mappings ////
	/// <summary>
	/// The key name mapped to the action, or null when it is not remapped.
	/// </summary>
	public string GetControllerMapping(ConfigurableKey key) {
		string mapping = PlayerPrefs.GetString(PREFIX + "key." + key, "");
		return mapping.Length > 0 ? mapping : null;
	}

	/// <summary>
	/// A null or empty key name clears the mapping.
	/// </summary>
	public void SetControllerMapping(ConfigurableKey key, string keyName) {
		if (string.IsNullOrEmpty(keyName)) {
			PlayerPrefs.DeleteKey(PREFIX + "key." + key);
		} else {
			PlayerPrefs.SetString(PREFIX + "key." + key, keyName);
		}
		Save();
	}

	// Tournament ////
	public int GetTournamentLives() {
		return PlayerPrefs.GetInt(PREFIX + "tournament.lives", 0);
	}

	/// <summary>
	/// Pays price notes for count lives; false, and nothing changes, when the wallet holds less.
	/// </summary>
	public bool BuyTournamentLives(int count, int price) {
		if (price < 0 || GetWallet() < price) {
			return false;
		}
		PlayerPrefs.SetInt(PREFIX + "wallet", GetWallet() - price);
		PlayerPrefs.SetInt(PREFIX + "tournament.lives", GetTournamentLives() + count);
		Save();
		return true;
	}

	/// <summary>
	/// False, and nothing spent, when fewer lives are left.
	/// </summary>
	public bool SpendTournamentLives(int count) {
		int lives = GetTournamentLives();
		if (lives < count) {
			return false;
		}
		PlayerPrefs.SetInt(PREFIX + "tournament.lives", lives - count);
		Save();
		return true;
	}

	public int GetTournamentHighScore() {
		return PlayerPrefs.GetInt(PREFIX + "tournament.highScore", 0);
	}

	public void SetTournamentHighScore(int score) {
		PlayerPrefs.SetInt(PREFIX + "tournament.highScore", score);
		Save();
	}

	public int GetTournamentLastDay() {
		return PlayerPrefs.GetInt(PREFIX + "tournament.lastDay", 0);
	}

	public void SetLastTournamentDay(int day) {
		PlayerPrefs.SetInt(PREFIX + "tournament.lastDay", day);
		Save();
	}

	// Timestamps ////
	private long GetLong(string key) {
		long value;
		return long.TryParse(PlayerPrefs.GetString(key, "0"), out value) ? value : 0L;
	}

	private void SetLong(string key, long value) {
		PlayerPrefs.SetString(key, value.ToString());
		Save();
	}

	public long GetDailyRewardTimestamp() {
		return GetLong(PREFIX + "dailyReward");
	}

	public void SetDailyRewardTimestamp(long timestamp) {
		SetLong(PREFIX + "dailyReward", timestamp);
	}

	public long GetOfferTimeStart() {
		return GetLong(PREFIX + "offer.start");
	}

	public void SetOfferTimeStart(long time) {
		SetLong(PREFIX + "offer.start", time);
	}

	public int GetOfferTimeDuration() {
		return PlayerPrefs.GetInt(PREFIX + "offer.duration", 0);
	}

	public void SetOfferTimeDuration(int duration) {
		PlayerPrefs.SetInt(PREFIX + "offer.duration", duration);
		Save();
	}

	// Full game ////
	public bool GetUnlockedFullGame() {
		return PlayerPrefs.GetInt(PREFIX + "unlockedFullGame", 0) == 1;
	}

	public void UnlockFullGame() {
		PlayerPrefs.SetInt(PREFIX + "unlockedFullGame", 1);
		Save();
	}
}
