/*
 * Reads a JSON progression table from Resources at Awake into a dictionary that maps each level
 * name to a dictionary of rule keys. Each getter looks up one rule for one level and returns a
 * default when the level or the key is absent. GetLocked combines the unlockedByDefault flag, a
 * crest count checked against ObjectivesManager, an underConstruction flag, rank and completion
 * checks on dependencies, and a free-version gate keyed on lastFreeLevel. ConfigChanged is
 * subscribed in Awake. It can override the last free level and write crest counts into the same
 * rule dictionaries that later queries read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class MasterOfUnlocking : Singleton<MasterOfUnlocking>
{
	/// <summary>
	/// Stays null when no level carries the lastFreeLevel flag, and IsLastFreeLevel then answers
	/// true for every name.
	/// </summary>
	string lastFreeLevel = null;
	/// <summary>
	/// Each value is cast to Dictionary&lt;string, object&gt;, and individual rules are cast to
	/// string, string[], bool or int, so the JSON reader must produce exactly those types for the
	/// casts to succeed.
	/// </summary>
	Dictionary<string, object> progressionRules = new Dictionary<string, object>();


	static readonly string dependsOnKey = "dependsOn";
	static readonly string requiresItemKey = "requiresItem";
	static readonly string requiresEquipmentKey = "requiresEquipment";
	static readonly string unlockedByDefaultKey = "unlockedByDefault";
	static readonly string requiresSettingKey = "requiresSetting";
	static readonly string awardItemKey = "awardItem";
	static readonly string objectivesKey = "objectives";
	static readonly string nextLevelKey = "nextLevel";
	static readonly string requiresARankKey = "requiresARank";
	static readonly string musicKey = "music";
	static readonly string lastFreeLevelKey = "lastFreeLevel";
	static readonly string requiresCrestsKey = "requiresCrests";
	static readonly string cutsceneKey = "cutscene";
	static readonly string underConstruction = "underConstruction";
	static readonly string rateMeValue = "rateMePlease";
	static readonly string specialOfferValue = "specialOffer";

	

	public string LastFreeLevel
	{
		get
		{
			return lastFreeLevel;
		}
	}

	public void Awake()
	{
		try
		{
			string resourcePath = "Data/progression";
			TextAsset asset = Resources.Load(resourcePath) as TextAsset;
			
			// If the asset is not found, asset is null and this line throws; the catch below then
			// empties the table.
			string jsonContent = asset.text;
			var reader = new JsonFx.Json.JsonReader(jsonContent);
			progressionRules = reader.Deserialize<Dictionary<string, object>>();

			// The loop stops at the first entry flagged true, so when several levels are flagged,
			// the one chosen depends on the dictionary's enumeration order.
			foreach (var kvp in progressionRules)
			{
				if (kvp.Value != null)
				{
					var deserializedRules = (Dictionary<string, object>)kvp.Value;
					if (deserializedRules != null && deserializedRules.ContainsKey(lastFreeLevelKey) && (bool)deserializedRules[lastFreeLevelKey])
					{
						lastFreeLevel = kvp.Key;
						break;
					}
				}
			}
		}
		catch (Exception e)
		{
			Logger.Log(e);
			Logger.Log("Failed to read progression rules, resetting...");
			// With an empty table, every getter returns its default: null, Menu, false, 0, or true
			// for the completion and requirement checks.
			progressionRules.Clear();
		}

		// The subscription happens even after a failed load, so config can still set lastFreeLevel
		// when no levels exist.
		ConfigManager.Instance.ConfigChangedEvent+=ConfigChanged;
	}

	public string GetNextLevel( string levelName )
	{
		string next = null;
		
		if ( progressionRules.ContainsKey(levelName) )
		{
			Dictionary<string, object> rules = (Dictionary<string, object>)progressionRules[levelName];
			if ( rules.ContainsKey(nextLevelKey) )
			{
				next = (string)rules[nextLevelKey];
			}
		} 
		
		return next;
	}

	public string[] GetAllLevelNames()
	{
		return progressionRules.Keys.ToArray();
	}

	public string[] GetObjectives( string levelName )
	{
		string[] objectives = null;
		
		if ( progressionRules.ContainsKey(levelName) )
		{
			Dictionary<string, object> rules = (Dictionary<string, object>)progressionRules[levelName];
			if ( rules.ContainsKey(objectivesKey) )
			{
				objectives = (string[])rules[objectivesKey];
			}
		} 
		
		return objectives;
	}
	
	public string GetAwardItem( string levelName )
	{
		string award = null;
		
		if ( progressionRules.ContainsKey(levelName) )
		{
			Dictionary<string, object> rules = (Dictionary<string, object>)progressionRules[levelName];
			if ( rules.ContainsKey(awardItemKey) )
			{
				award = (string)rules[awardItemKey];
			}
		} 
		
		return award;
	}

	public string GetCutscene( string levelName )
	{
		string cutscene = null;
		
		if ( progressionRules.ContainsKey(levelName) )
		{
			Dictionary<string, object> rules = (Dictionary<string, object>)progressionRules[levelName];
			if ( rules.ContainsKey(cutsceneKey) )
			{
				cutscene = (string)rules[cutsceneKey];
			}
		} 
		
		return cutscene;
	}

	public MusicController.MusicType GetMusic( string levelName )
	{
		// Menu is the result for an unknown level or a missing key; Enum.Parse throws when the
		// string names no MusicType member.
		MusicController.MusicType music = MusicController.MusicType.Menu;
		
		if ( progressionRules.ContainsKey(levelName) )
		{
			Dictionary<string, object> rules = (Dictionary<string, object>)progressionRules[levelName];
			if ( rules.ContainsKey(musicKey) )
			{
				string value = (string)rules[musicKey];
				music = (MusicController.MusicType)Enum.Parse(typeof(MusicController.MusicType), value);
			}
		} 
		
		return music;
	}

	public bool IsLastFreeLevel(string levelName)
	{
		// With no free level known, every level counts as the last free one.
		return lastFreeLevel == null || lastFreeLevel.Equals(levelName);
	}

	// Must have either an item or a setting acquired
	public bool ItemRequirementsMet( string levelName, out string requiredItemIdentifier )
	{
		// Only the first rule present is checked, in the order requiresItem, requiresSetting,
		// requiresEquipment; an unknown level, or one with none of these rules, returns true with
		// a null identifier.
		bool met = true;
		requiredItemIdentifier = null;

		if (progressionRules.ContainsKey(levelName))
		{
			Dictionary<string, object> rules = (Dictionary<string, object>)progressionRules[levelName];
			if (rules.ContainsKey(requiresItemKey))
			{
				string requiredItem = (string)rules[requiresItemKey];
				met = InventoryManager.Instance.GetEquipped(requiredItem);
				requiredItemIdentifier = requiredItem;
			}
			else if (rules.ContainsKey(requiresSettingKey))
			{
				string requiredItem = (string)rules[requiresSettingKey];
				// Only the rateMePlease setting consults inventory; specialOffer and any other
				// setting name leave met at its initial true.
				if (requiredItem.CompareTo(rateMeValue) == 0)
				{
					met = InventoryManager.Instance.GetEvent(InventoryManager.SpecialEvents.RATE_ME_KEY);
				}
				else if (requiredItem.CompareTo(specialOfferValue) == 0)
				{
				}
				requiredItemIdentifier = requiredItem;
			}
			else if (rules.ContainsKey(requiresEquipmentKey))
			{
				string equipType = (string)rules[requiresEquipmentKey];
				requiredItemIdentifier = equipType;
				// This is the interesting case, need to check all owned items
				
				var inventory = InventoryManager.Instance.GetOwnedItems();
				var db = ItemDatabase.Instance;
				// Met starts false and turns true at the first owned item, with a true value,
				// whose attach point matches equipType ("head", "body", "weapon" or "shield");
				// items without a record or attach info are skipped.
				met = false;
				
				foreach (var item in inventory )
				{
					if (item.Value)
					{
						var record = db.Get(item.Key);
						if (record != null && record.attachInfo != null)
						{
							switch(record.attachInfo.attachPoint)
							{
								case ItemDatabase.AttachPoint.Head:
									met = (equipType == "head");
									break;
								case ItemDatabase.AttachPoint.Body:
									met = (equipType == "body");
									break;
								case ItemDatabase.AttachPoint.Weapon:
									met = (equipType == "weapon");
									break;
								case ItemDatabase.AttachPoint.Shield:
									met = (equipType == "shield");
									break;
							}

							// Found one, so stop looking
							if (met)
								break;
						}
					}
				}



			}
		}
		
		return met;
	}
	
	public bool GetUnlockedByDefault( string levelName )
	{
		bool unlocked = false;
		
		if ( progressionRules.ContainsKey(levelName) )
		{
			Dictionary<string, object> rules = (Dictionary<string, object>)progressionRules[levelName];		
			if ( rules.ContainsKey(unlockedByDefaultKey) )
			{
				unlocked = (bool)rules[unlockedByDefaultKey];
			}
		} 
		
		return unlocked;
	}

	public bool GetLocked( string levelName)
	{
		bool locked = false;

		if (progressionRules.ContainsKey(levelName))
		{
			Dictionary<string, object> rules = (Dictionary<string, object>)progressionRules[levelName];
			// When unlockedByDefault is present, it decides alone: true unlocks, false locks, and
			// the crest, construction and dependency checks are skipped.
			if (rules.ContainsKey(unlockedByDefaultKey))
			{	
				// We will handle this one first
				bool unlocked = (bool)rules[unlockedByDefaultKey];
				locked = !unlocked;
			}
			else
			{
				if (rules.ContainsKey(requiresCrestsKey))
				{
					// For example, 10 required with 7 objectives complete locks the level. Because
					// this is an else-if, a level that has requiresCrests never has its
					// underConstruction flag read.
					int requiredCount = (int)rules[requiresCrestsKey];
					if (requiredCount > ObjectivesManager.Instance.ObjectivesComplete)
					{
						locked = true;
					}
				}
				else if (rules.ContainsKey(underConstruction))
				{
					locked = (bool)rules[underConstruction];
				}

				// Must also have all the dependencies completed
				if (!locked && rules.ContainsKey(dependsOnKey))
				{
					// Dependencies are checked in order, and the first failure ends the loop.
					// Without the full game, any dependency that IsLastFreeLevel accepts blocks,
					// which means every dependency when lastFreeLevel is null.
					string[] dependentLevels = (string[])rules[dependsOnKey];
					bool hasAllCompleted = true;
					bool shouldUnlockFullVersion = InventoryManager.Instance.GetUnlockedFullGame();
					for (int i = 0; i < dependentLevels.Length; ++i)
					{
						string checkLevel = dependentLevels[i];
						if (!shouldUnlockFullVersion && IsLastFreeLevel(checkLevel))
						{
							// First level needs to be passed/failed to unlock the full version
							hasAllCompleted = false;
							break;
						}
						// Under requiresARank a dependency graded neither Incomplete nor S fails;
						// an Incomplete grade still has to pass the completion check below.
						if (rules.ContainsKey(requiresARankKey) && (bool)rules[requiresARankKey] && InventoryManager.Instance.GetLevelGrade(checkLevel) != InventoryManager.LevelGrade.Incomplete && InventoryManager.Instance.GetLevelGrade(checkLevel) != InventoryManager.LevelGrade.S)
						{
							hasAllCompleted = false;
							break;
						}
						// This completion check also runs for dependencies that passed the rank
						// test, so an S grade alone is not enough.
						if ( !ObjectivesManager.Instance.IsObjectiveCompleted( checkLevel, ObjectivesManager.ObjectiveType.CompleteLevel ) )
						{
							hasAllCompleted = false;
							break;
						}
					}

					// Reached only when the level was not already locked and has dependsOn, so
					// these checks can lock a level but never unlock it.
					locked = !hasAllCompleted;
				}
			}
		}
		
		return locked;
	}


	public bool GetDependentLevelsComplete( string levelName )
	{
		// Mirrors the dependency part of GetLocked without the rank, crest or construction checks;
		// it returns true for an unknown level or one with no dependsOn.
		bool allComplete = true;
		
		if (progressionRules.ContainsKey(levelName))
		{
			Dictionary<string, object> rules = (Dictionary<string, object>)progressionRules[levelName];
			// Must also have all the dependencies completed
			if (rules.ContainsKey(dependsOnKey))
			{
				string[] dependentLevels = (string[])rules[dependsOnKey];
				bool shouldUnlockFullVersion = InventoryManager.Instance.GetUnlockedFullGame();

				for (int i = 0; i < dependentLevels.Length; ++i)
				{
					string checkLevel = dependentLevels[i];
					if(!shouldUnlockFullVersion && IsLastFreeLevel(checkLevel))
					{
						// First level needs to be passed/failed to unlock the full version
						allComplete = false;
						break;
					}
					if ( !ObjectivesManager.Instance.IsObjectiveCompleted( checkLevel, ObjectivesManager.ObjectiveType.CompleteLevel ) )
					{
						allComplete = false;
						break;
					}
				}
			}
		}
		
		return allComplete;
	}

	public bool RequiresGameUnlock(string levelName)
	{
		// Walks dependsOn chains recursively and answers true if any ancestor is the last free
		// level; unlike the checks above, it ignores whether the full game is unlocked.
		bool first = false;
		
		if (progressionRules.ContainsKey(levelName))
		{
			Dictionary<string, object> rules = (Dictionary<string, object>)progressionRules[levelName];
			// Must also have all the dependencies completed
			if (rules.ContainsKey(dependsOnKey))
			{
				string[] dependentLevels = (string[])rules[dependsOnKey];
				for(int i = 0; i < dependentLevels.Length; ++i)
				{
					if(IsLastFreeLevel(dependentLevels[i]))
					{
						// First level needs to be passed/failed to unlock the full version
						first = true;
						break;
					}
					if(RequiresGameUnlock(dependentLevels[i]))
					{
						first = true;
						break;
					}
				}
			}
		}
		
		return first;
	}

	public bool GetNeedSRanks(string levelName)
	{
		// The requiresARank key is read here; GetLocked treats only Incomplete or S grades as
		// passing it.
		bool needsSRanks = false;
		
		if (progressionRules.ContainsKey(levelName))
		{
			Dictionary<string, object> rules = (Dictionary<string, object>)progressionRules[levelName];
			if (rules.ContainsKey(requiresARankKey) && (bool)rules[requiresARankKey])
			{
				needsSRanks = true;
			}
		}
		
		return needsSRanks;
	}

	public int GetNeedsCrests(string levelName)
	{
		int numNeeded = 0;
		
		if ( progressionRules.ContainsKey(levelName) )
		{
			Dictionary<string, object> rules = (Dictionary<string, object>)progressionRules[levelName];
			if ( rules.ContainsKey(requiresCrestsKey) )
			{
				// The cast needs an int in the table; ConfigChanged writes ints back into this
				// same slot.
				numNeeded = (int)rules[requiresCrestsKey];
			}
		} 
		
		return numNeeded;
	}
	
	private void ConfigChanged()
	{
		// The current value is passed as the fallback, so a missing config entry keeps it
		// unchanged.
		lastFreeLevel = ConfigManager.Instance.GetValue("progression.lastFreeLevel", lastFreeLevel);
		
		var levels = GetAllLevelNames();
		foreach (var level in levels)
		{
			var crestsRequired = GetNeedsCrests(level);
			// Only differing values are written back. For example, JSON 5 and config 8 store 8. A
			// level without requiresCrests reads 0 here, so a nonzero config value adds the key,
			// and GetLocked then takes its crest branch instead of underConstruction.
			var configuredCrests = ConfigManager.Instance.GetValue("progression." + level + ".requiredCrests", crestsRequired);
			if(configuredCrests != crestsRequired)
			{
				Dictionary<string, object> rules = (Dictionary<string, object>)progressionRules[level];
				rules[requiresCrestsKey] = configuredCrests;
			}
		}
	}

	

}
