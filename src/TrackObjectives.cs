using UnityEngine;

/// <summary>
/// What the current run collected, for the level's objectives. It sits on the knight (the
/// "Player"), so it hears the knight's "ReceivedHit" messages; the level's totals are counted from
/// its HitObjects when the level starts.
/// </summary>
public class TrackObjectives : Singleton<TrackObjectives> {
	/// <summary>Seconds of rolling the Roll objective needs.</summary>
	public float rollTimeGoal = 10f;
	/// <summary>Optional HUD counter of the current objective.</summary>
	public ObjectiveHUDParams objectiveHUD;

	private int coinsCollected;
	private int totalCoins;
	private int fairiesCaught;
	private int totalFairies;
	private int pinsHit;
	private int totalPins;
	private int rainHits;
	private float rollTime;
	private HitObject[] deathCoins = new HitObject[0];

	void Start() {
		Object[] hitObjects = FindObjectsOfType(typeof(HitObject));
		System.Collections.Generic.List<HitObject> deathCoinList = new System.Collections.Generic.List<HitObject>();
		for (int i = 0; i < hitObjects.Length; i++) {
			HitObject hitObject = (HitObject)hitObjects[i];
			switch (hitObject.hitType) {
			case HitRecord.HitType.Coin:
				totalCoins++;
				break;
			case HitRecord.HitType.Fairy:
				totalFairies++;
				break;
			case HitRecord.HitType.Bowling:
				totalPins++;
				break;
			case HitRecord.HitType.DeathCoin:
				deathCoinList.Add(hitObject);
				break;
			}
		}
		deathCoins = deathCoinList.ToArray();
		if (objectiveHUD) {
			objectiveHUD.SetTotalCollects(TotalFor(Singleton<ObjectivesManager>.Instance.SelectedObjective), true);
		}
	}

	private int TotalFor(ObjectivesManager.ObjectiveType objective) {
		switch (objective) {
		case ObjectivesManager.ObjectiveType.Fairy:
			return totalFairies;
		case ObjectivesManager.ObjectiveType.Bowling:
			return totalPins;
		default:
			return totalCoins;
		}
	}

	private int CollectedFor(ObjectivesManager.ObjectiveType objective) {
		switch (objective) {
		case ObjectivesManager.ObjectiveType.Fairy:
			return fairiesCaught;
		case ObjectivesManager.ObjectiveType.Bowling:
			return pinsHit;
		default:
			return coinsCollected;
		}
	}

	/// <summary>
	/// The knight's report of what touched it.
	/// </summary>
	void ReceivedHit(HitRecord.HitType type) {
		switch (type) {
		case HitRecord.HitType.Coin:
			coinsCollected++;
			break;
		case HitRecord.HitType.Fairy:
			fairiesCaught++;
			break;
		case HitRecord.HitType.Bowling:
			pinsHit++;
			break;
		case HitRecord.HitType.Rain:
			rainHits++;
			break;
		default:
			return;
		}
		if (objectiveHUD) {
			objectiveHUD.UpdateCollected(CollectedFor(Singleton<ObjectivesManager>.Instance.SelectedObjective), true);
		}
	}

	/// <summary>
	/// Coins collected in this run.
	/// </summary>
	public int Total {
		get { return coinsCollected; }
	}

	/// <summary>
	/// Called every frame the knight rolls.
	/// </summary>
	public void Rolling() {
		rollTime += Time.deltaTime;
	}

	/// <summary>
	/// Every coin of the level collected.
	/// </summary>
	public bool CalculateCoins() {
		return totalCoins > 0 && coinsCollected >= totalCoins;
	}

	/// <summary>
	/// Share of the level's coins collected, 0 to 1 (1 for a level without coins).
	/// </summary>
	public float PercentCollectedCoins() {
		if (totalCoins == 0) {
			return 1f;
		}
		return Mathf.Min(1f, (float)coinsCollected / totalCoins);
	}

	/// <summary>
	/// Whether this run met the selected objective.
	/// </summary>
	public bool CalculateResults() {
		switch (Singleton<ObjectivesManager>.Instance.SelectedObjective) {
		case ObjectivesManager.ObjectiveType.Coins:
		case ObjectivesManager.ObjectiveType.RedCoins:
			return CalculateCoins();
		case ObjectivesManager.ObjectiveType.Fairy:
			return totalFairies > 0 && fairiesCaught >= totalFairies;
		case ObjectivesManager.ObjectiveType.Bowling:
			return totalPins > 0 && pinsHit >= totalPins;
		case ObjectivesManager.ObjectiveType.Rain:
			return rainHits == 0;
		case ObjectivesManager.ObjectiveType.Pacifist:
			return Singleton<AchievementUnlocker>.Instance.EnemiesKilledThisLevel == 0;
		case ObjectivesManager.ObjectiveType.Roll:
			return rollTime >= rollTimeGoal;
		case ObjectivesManager.ObjectiveType.DeathCoins:
			// Every death coin of the level destroyed.
			for (int i = 0; i < deathCoins.Length; i++) {
				if (deathCoins[i] != null && deathCoins[i].gameObject.activeInHierarchy) {
					return false;
				}
			}
			return true;
		default:
			// Reaching the level end completes the level, the boss and the tournament objectives.
			return true;
		}
	}
}
