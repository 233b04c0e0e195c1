/// <summary>
/// Tracks level objectives and whether each is done. It turns the objective names from
/// MasterOfUnlocking into ObjectiveType values and asks InventoryManager about completion.
/// UpdateStatistics walks every level, parses its objectives through GetObjectivesForLevel and
/// fills the two cached counters that ObjectivesCount and ObjectivesComplete return. Those counters
/// are refreshed only on Start and on later explicit calls, so they can lag behind newly completed
/// objectives. Per-level counts, sprite names and localized text are worked out on each call
/// without using the cache. SelectedObjective holds one objective chosen by callers and defaults to
/// CompleteLevel.
/// </summary>
public class ObjectivesManager : Singleton<ObjectivesManager> {
	private int totalNumberCompleted;
	private int totalNumber;
	private ObjectiveType selectedObjective = ObjectiveType.CompleteLevel;
	public ObjectiveType SelectedObjective {
		get {
			return selectedObjective;
		}
		set {
			// Every assignment is logged, even when the value does not change.
			Logger.Log("setting objective to " + value);
			selectedObjective = value;
		}
	}
	private void Start() {
		UpdateStatistics();
	}
	public int ObjectivesCount {
		get {
			return totalNumber;
		}
	}
	public int ObjectivesComplete {
		get {
			return totalNumberCompleted;
		}
	}
	public void UpdateStatistics() {
		// Both counters are reset before the walk, so repeated calls recount from zero instead of
		// adding to old totals.
		totalNumberCompleted = 0;
		totalNumber = 0;
		string[] levelNames = Singleton<MasterOfUnlocking>.Instance.GetAllLevelNames();
		for (int i = 0; i < levelNames.Length; i++) {
			ObjectiveType[] objectives = GetObjectivesForLevel(levelNames[i]);
			// Levels with no objectives come back as null and add nothing to either counter.
			if (objectives != null) {
				for (int j = 0; j < objectives.Length; j++) {
					if (Singleton<ObjectivesManager>.Instance.IsObjectiveCompleted(levelNames[i], objectives[j])) {
						totalNumberCompleted++;
					}
					// Every objective counts toward the total whether or not it is done: two
					// levels with three objectives each and four done give 4 of 6.
					totalNumber++;
				}
			}
		}
	}
	/// <summary>
	/// Coins, CompleteLevel and Tournament share the plain "crestGrade" sprite with no suffix. The
	/// other listed types append "_on" or "_off", chosen by unlocked alone, so a locked Bowling
	/// gives "crest_bowling_off". Types without a case, such as Roll, log an error and fall back to
	/// "crestGrade".
	/// </summary>
	public string ObjectiveSpriteName(ObjectiveType objective, bool unlocked, bool completed) {
		string baseName = "crestGrade";
		bool hasStates = false;
		switch (objective) {
		case ObjectiveType.Coins:
		case ObjectiveType.CompleteLevel:
		case ObjectiveType.Tournament:
			baseName = "crestGrade";
			hasStates = false;
			break;
		case ObjectiveType.RedCoins:
			baseName = "crest_diamond";
			hasStates = true;
			break;
		case ObjectiveType.Bowling:
			baseName = "crest_bowling";
			hasStates = true;
			break;
		case ObjectiveType.DeathCoins:
			baseName = "crest_deathCoin";
			hasStates = true;
			break;
		case ObjectiveType.Fairy:
			baseName = "crest_net";
			hasStates = true;
			break;
		case ObjectiveType.Rain:
			baseName = "crest_umbrella";
			hasStates = true;
			break;
		case ObjectiveType.Pacifist:
			baseName = "crest_peace";
			hasStates = true;
			break;
		default:
			Logger.Error("Invalid objective type (" + objective + ") passed to ObjectiveSpriteName()!");
			break;
		}
		string spriteName = baseName;
		if (hasStates) {
			if (unlocked) {
				spriteName = baseName + "_on";
			} else {
				spriteName = baseName + "_off";
			}
		}
		return spriteName;
	}
	public bool IsObjectiveCompleted(string levelName, ObjectiveType objective) {
		return Singleton<InventoryManager>.Instance.GetLevelObjectiveComplete(levelName, objective);
	}
	public int GetNumberObjectivesCompleteForLevel(string levelName) {
		int count = 0;
		ObjectiveType[] objectives = GetObjectivesForLevel(levelName);
		// A null list means the level has no objectives, so zero are complete.
		if (objectives == null) {
			return count;
		}
		for (int i = 0; i < objectives.Length; i++) {
			if (IsObjectiveCompleted(levelName, objectives[i])) {
				count++;
			}
		}
		return count;
	}
	public int GetNumberObjectivesForLevel(string levelName) {
		int count = 0;
		ObjectiveType[] objectives = GetObjectivesForLevel(levelName);
		if (objectives != null) {
			count = objectives.Length;
		}
		return count;
	}
	/// <summary>
	/// Returns null rather than an empty array when MasterOfUnlocking gives null or zero names, so
	/// every caller must check for null.
	/// </summary>
	public ObjectiveType[] GetObjectivesForLevel(string levelName) {
		string[] objectiveNames = Singleton<MasterOfUnlocking>.Instance.GetObjectives(levelName);
		ObjectiveType[] objectives = null;
		if (objectiveNames != null && objectiveNames.Length > 0) {
			objectives = new ObjectiveType[objectiveNames.Length];
			for (int i = 0; i < objectiveNames.Length; i++) {
				// Parsing ignores case, so "redcoins" yields RedCoins; a name matching no member
				// makes Enum.Parse throw ArgumentException.
				objectives[i] = (ObjectiveType)System.Enum.Parse(typeof(ObjectiveType), objectiveNames[i], true);
			}
		}
		return objectives;
	}
	/// <summary>
	/// Types without a case, such as GotSecret, return an empty string.
	/// </summary>
	public string GetObjectiveText(ObjectiveType type) {
		string text = string.Empty;
		switch (type) {
		case ObjectiveType.CompleteLevel:
			text = Localization.Localize("ObjectiveCompleteLevel");
			break;
		case ObjectiveType.Bowling:
			text = Localization.Localize("ObjectiveBowling");
			break;
		case ObjectiveType.Coins:
			text = Localization.Localize("ObjectiveCoins");
			break;
		case ObjectiveType.DeathCoins:
			text = Localization.Localize("ObjectiveDeathCoins");
			break;
		case ObjectiveType.Fairy:
			text = Localization.Localize("ObjectiveFairy");
			break;
		case ObjectiveType.Pacifist:
			text = Localization.Localize("ObjectivePacifist");
			break;
		case ObjectiveType.Rain:
			text = Localization.Localize("ObjectiveRain");
			break;
		case ObjectiveType.RedCoins:
			text = Localization.Localize("ObjectiveRedCoins");
			break;
		case ObjectiveType.Roll:
			text = Localization.Localize("ObjectiveRoll");
			break;
		case ObjectiveType.Boss:
			text = Localization.Localize("ObjectiveBoss");
			break;
		case ObjectiveType.Tournament:
			text = Localization.Localize("ObjectiveTournament");
			break;
		default:
			break;
		}
		return text;
	}
	/// <summary>
	/// Asks about this type for every level, even levels whose objective list does not include it;
	/// the result rests on what InventoryManager reports for those pairs.
	/// </summary>
	public int CountTotalCompletedObjectivesByType(ObjectiveType type) {
		string[] levelNames = Singleton<MasterOfUnlocking>.Instance.GetAllLevelNames();
		int count = 0;
		for (int i = 0; i < levelNames.Length; i++) {
			if (IsObjectiveCompleted(levelNames[i], type)) {
				count++;
			}
		}
		return count;
	}
	/// <summary>
	/// GetObjectivesForLevel parses objective strings against these member names, so renaming a
	/// member changes which strings parse.
	/// </summary>
	public enum ObjectiveType {
		Coins,
		RedCoins,
		Bowling,
		DeathCoins,
		Fairy,
		Rain,
		Pacifist,
		Roll,
		CompleteLevel,
		GotSecret,
		Boss,
		Tournament
	}
}
