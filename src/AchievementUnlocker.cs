using UnityEngine;

/// <summary>
/// Counts what the achievements need (through InventoryManager) and unlocks them. An unlocked
/// achievement is kept in the save as the event "ACHIEVEMENT_<id>" and reported to the platform.
/// </summary>
public class AchievementUnlocker : Singleton<AchievementUnlocker> {
	public const string FIRST_LEVEL = "first_level";
	public const string FOUND_HAT = "found_hat";
	public const string ALL_COINS = "all_coins";
	public const string S_RANK = "s_rank";
	public const string COMPLETE_10_LEVELS = "complete_10_levels";
	public const string NO_DEATHS = "no_deaths";
	public const string NO_CHECKPOINTS = "no_checkpoints";
	public const string ALL_OBJECTIVES_LEVEL = "all_objectives_level";
	public const string ALL_OBJECTIVES_GAME = "all_objectives_game";
	public const string KILL_100_ENEMIES = "kill_100_enemies";
	public const string ARMOR_BOUGHT_3 = "armor_bought_3";
	public const string TOURNAMENT_PLAYED = "tournament_played";
	public const string TOURNAMENT_7_DAYS = "tournament_7_days";

	private static readonly string[] allAchievements = new string[] {
		FIRST_LEVEL, FOUND_HAT, ALL_COINS, S_RANK, COMPLETE_10_LEVELS, NO_DEATHS, NO_CHECKPOINTS,
		ALL_OBJECTIVES_LEVEL, ALL_OBJECTIVES_GAME, KILL_100_ENEMIES, ARMOR_BOUGHT_3, TOURNAMENT_PLAYED,
		TOURNAMENT_7_DAYS
	};

	private int enemiesKilledThisLevel;

	/// <summary>
	/// Enemies killed since the level (or its last reset) started.
	/// </summary>
	public int EnemiesKilledThisLevel {
		get { return enemiesKilledThisLevel; }
	}

	public bool IsUnlocked(string id) {
		return Singleton<InventoryManager>.Instance.GetEventString("ACHIEVEMENT_" + id);
	}

	private void Unlock(string id, bool silent) {
		if (!IsUnlocked(id)) {
			Logger.Log("Achievement unlocked: " + id);
			Singleton<InventoryManager>.Instance.SetEventString("ACHIEVEMENT_" + id, true);
		}
		PlatformTools.Instance.SetAchievementProgress(id, 100f, silent);
	}

	/// <summary>
	/// At startup on an existing save: reports every saved achievement to the platform again and
	/// unlocks any whose counts were reached but not reported.
	/// </summary>
	public void ValidateAchievements() {
		for (int i = 0; i < allAchievements.Length; i++) {
			if (IsUnlocked(allAchievements[i])) {
				PlatformTools.Instance.SetAchievementProgress(allAchievements[i], 100f, true);
			}
		}
		CheckLevelsCompleted(true);
		CheckNumberOfArmorTypesOwned(false);
		CheckTournamentPlays();
		CheckEnemiesKilled(true);
	}

	public void LevelCompleted(string levelName, bool gotHat, bool completedObjective, bool completedExtraObjective, ObjectivesManager.ObjectiveType objective) {
		Unlock(FIRST_LEVEL, false);
		if (gotHat) {
			Unlock(FOUND_HAT, false);
		}
		if (completedExtraObjective) {
			Unlock(ALL_COINS, false);
		}
		if (gotHat && completedExtraObjective) {
			Unlock(S_RANK, false);
		}
		CheckLevelsCompleted(false);
	}

	private void CheckLevelsCompleted(bool silent) {
		if (Singleton<InventoryManager>.Instance.GetCount(InventoryManager.Count.LevelCompleted) >= 10) {
			Unlock(COMPLETE_10_LEVELS, silent);
		}
	}

	/// <summary>
	/// The level just finished without a death.
	/// </summary>
	public void CheckLevelDeaths() {
		if (Singleton<GameProgression>.Instance.CurrentLevelDeaths == 0) {
			Unlock(NO_DEATHS, false);
		}
	}

	/// <summary>
	/// The level was finished without using a checkpoint.
	/// </summary>
	public void SetSpecialCheckpointAchievement(string levelName) {
		Unlock(NO_CHECKPOINTS, false);
	}

	/// <summary>
	/// Every objective of the level done, and every objective of the game done.
	/// </summary>
	public void CheckIfAllObjectivesComplete(string levelName, bool notify) {
		ObjectivesManager objectives = Singleton<ObjectivesManager>.Instance;
		int levelTotal = objectives.GetNumberObjectivesForLevel(levelName);
		if (levelTotal > 0 && objectives.GetNumberObjectivesCompleteForLevel(levelName) == levelTotal) {
			Unlock(ALL_OBJECTIVES_LEVEL, !notify);
		}
		string[] levelNames = Singleton<MasterOfUnlocking>.Instance.GetAllLevelNames();
		int total = 0;
		int completed = 0;
		for (int i = 0; i < levelNames.Length; i++) {
			total += objectives.GetNumberObjectivesForLevel(levelNames[i]);
			completed += objectives.GetNumberObjectivesCompleteForLevel(levelNames[i]);
		}
		if (total > 0 && completed == total) {
			Unlock(ALL_OBJECTIVES_GAME, !notify);
		}
	}

	/// <summary>
	/// A level starts or restarts: the per-level counts start again.
	/// </summary>
	public void NewLevel() {
		enemiesKilledThisLevel = 0;
	}

	public void IncreaseEnemiesKilled(string levelName) {
		enemiesKilledThisLevel++;
		Singleton<InventoryManager>.Instance.IncrementCount(InventoryManager.Count.EnemiesKilled);
		CheckEnemiesKilled(false);
	}

	private void CheckEnemiesKilled(bool silent) {
		if (Singleton<InventoryManager>.Instance.GetCount(InventoryManager.Count.EnemiesKilled) >= 100) {
			Unlock(KILL_100_ENEMIES, silent);
		}
	}

	/// <summary>
	/// Owning three armory items that cost notes. notify is false for a silent check.
	/// </summary>
	public void CheckNumberOfArmorTypesOwned(bool notify) {
		int bought = 0;
		foreach (string itemName in Singleton<InventoryManager>.Instance.GetOwnedItems().Keys) {
			ItemDatabase.ItemInfo item = Singleton<ItemDatabase>.Instance.Get(itemName);
			if (item != null && item.attachInfo != null && item.priceInfo != null && item.priceInfo.price > 0) {
				bought++;
			}
		}
		if (bought >= 3) {
			Unlock(ARMOR_BOUGHT_3, !notify);
		}
	}

	/// <summary>
	/// Tournament played on one day, and on seven different days.
	/// </summary>
	public void CheckTournamentPlays() {
		int plays = Singleton<InventoryManager>.Instance.GetCount(InventoryManager.Count.TournamentPlays);
		if (plays >= 1) {
			Unlock(TOURNAMENT_PLAYED, false);
		}
		if (plays >= 7) {
			Unlock(TOURNAMENT_7_DAYS, false);
		}
	}
}
