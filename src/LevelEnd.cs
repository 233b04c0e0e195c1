/*
 * Ends a level when something enters its trigger, then runs a coroutine that wraps up the run.
 * Outside a tournament it builds a ResultsInfo, adding each payout both to its payouts map and to
 * a running award. It grades coin runs, reports the cleared objectives to progression, analytics
 * and achievements, and picks the victory music. It then grants the award as notes, waits out the
 * victory delay and any achievement popup, freezes time and opens the results screen. In a
 * tournament it skips all rewards and, after the delay, freezes time and moves to the next level.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class LevelEnd : MonoBehaviour {
	/******************************************************************************
  * ResultsInfo
  ******************************************************************************/
	public class ResultsInfo {
		/// <summary>
		/// Each key that applies to the run gets one payouts entry holding the amount added to the
		/// award; keys that don't apply are simply absent.
		/// </summary>
		public enum PayoutType {
			BeatLevel,
			NoCheckpoints,
			CompletedObjective,
			CompletedObjectiveAgain,
			SRank,
			SRankAgain,
			CollectedCoins
		};
		
		public string levelName;
		public ObjectivesManager.ObjectiveType objectiveType;
		public bool secretFound;
		public InventoryManager.LevelGrade earnedGrade;
		public bool completedObjectiveThisRun;
		public Dictionary<PayoutType, int> payouts = new Dictionary<PayoutType, int>();
	}

	/******************************************************************************
  * attributes
  ******************************************************************************/
	public float victoryAnimationDelay;
	public ParticleEmitter endParticles;
	public GameObject flashParticles;
	
	/// <summary>
	/// Once ObjectivesManager reports at least this many completed objectives, the DID_SOME_QUESTS
	/// event is set, and only if it was not already set.
	/// </summary>
	private static int NUM_QUESTS_FOR_ALT_EMAIL = 10;

	/******************************************************************************
  * trigger handling
  ******************************************************************************/
	void OnTriggerEnter(Collider hit) {
		// Any collider entering counts, since nothing checks what hit the trigger.
		collider.enabled = false; // Only get the trigger once
		if (endParticles) {
			endParticles.emit = false;
		}
		StartCoroutine(CompleteLevel());
	}

	/******************************************************************************
  * Complete the level!!
  ******************************************************************************/
	IEnumerator CompleteLevel() {
		// Everything below runs one frame after the trigger.
		yield return null;
		Singleton<HUDManager>.Instance.ShowPauseHUD(false);
		Singleton<HUDManager>.Instance.LevelEnd();
		
		GameObject player = GameObject.FindWithTag("Player");
		Logger.Assert(player != null, "Can't find the player in level end");
		if (flashParticles) {
			Instantiate(flashParticles, player.transform.position, Quaternion.identity);
		}

		// The tournament branch records no payouts, grades or progression.
		if (!Singleton<TournamentManager>.Instance.TournamentActive) {
			int award = 0;
			ResultsInfo resultsStuff = new ResultsInfo();
			
			KnightInventory inventory = player.GetComponent<KnightInventory>();
			Logger.Assert(inventory != null, "Can't find Knight Inventory on the player");
			string levelName = Singleton<GameProgression>.Instance.GetCurrentLevel();
			ObjectivesManager.ObjectiveType objective = Singleton<ObjectivesManager>.Instance.SelectedObjective;
			bool gotHat = false;
			bool completedObjective = false;
			bool completedExtraObjective = false;
			
			resultsStuff.levelName = levelName;
			resultsStuff.objectiveType = objective;

			bool usedCheckpoint = Singleton<CheckpointRegistry>.Instance.CheckpointUsed;
			if (!usedCheckpoint) {
				// Example: no checkpoint used and 37 coins on a CompleteLevel run puts
				// AWARD_NO_CHECKPOINTS + 37 into the award before any rank bonus.
				resultsStuff.payouts[ResultsInfo.PayoutType.NoCheckpoints] = Constants.AWARD_NO_CHECKPOINTS;
				award += Constants.AWARD_NO_CHECKPOINTS;
			}

			List<ObjectivesManager.ObjectiveType> completedObjectives = new List<ObjectivesManager.ObjectiveType>();
			// CompleteLevel is always reported to progression, whatever objective was selected.
			completedObjectives.Add(ObjectivesManager.ObjectiveType.CompleteLevel);

			if(inventory.CollectedSecret) {
				completedObjectives.Add(ObjectivesManager.ObjectiveType.GotSecret);
				Singleton<InventoryManager>.Instance.SetEvent(InventoryManager.SpecialEvents.FOUND_A_HAT, true);
				gotHat = true;
			}
			
			resultsStuff.secretFound = gotHat;
			if(objective == ObjectivesManager.ObjectiveType.CompleteLevel) {
				completedObjective = true;
				// Coins count one-for-one toward the award, and this objective gets no BeatLevel
				// payout.
				int totalCoinsCollected = Singleton<TrackObjectives>.Instance.Total;				
				award += totalCoinsCollected;
				resultsStuff.payouts[ResultsInfo.PayoutType.CollectedCoins] = totalCoinsCollected;
				
				if (Singleton<TrackObjectives>.Instance.CalculateCoins()) {
					completedObjectives.Add(ObjectivesManager.ObjectiveType.Coins);
					completedExtraObjective = true;
				}
				
				Analytics.LogEventWithValue("Levels:Coins Collected:" + levelName, totalCoinsCollected);

				// The test is strictly greater than 0.75, so collecting exactly 75% of the coins
				// still gives C.
				bool earnedEnoughForGradeB = Singleton<TrackObjectives>.Instance.PercentCollectedCoins() > 0.75f;
				
				// Calculate grade
				// Grade it
				InventoryManager.LevelGrade newGrade;
				
				// S needs both the coin objective and the hat, A needs one of them, and B needs
				// only the coin fraction. A repeat S pays SRankAgain instead of SRank, judged by
				// the grade stored before this run.
				if (completedExtraObjective && gotHat) {
					newGrade = InventoryManager.LevelGrade.S;
					if (Singleton<InventoryManager>.Instance.GetLevelGrade(levelName) == InventoryManager.LevelGrade.S) {
						award += Constants.AWARD_S_RANK_AGAIN;
						resultsStuff.payouts[ResultsInfo.PayoutType.SRankAgain] = Constants.AWARD_S_RANK_AGAIN;
					} else {
						award += Constants.AWARD_S_RANK;
						resultsStuff.payouts[ResultsInfo.PayoutType.SRank] = Constants.AWARD_S_RANK;
					}
				} else if(gotHat || completedExtraObjective) {
					newGrade = InventoryManager.LevelGrade.A;
				} else if(earnedEnoughForGradeB) {
					newGrade = InventoryManager.LevelGrade.B;
				} else {
					newGrade = InventoryManager.LevelGrade.C;
				}
				
				resultsStuff.earnedGrade = newGrade;
				
				// The stored grade is overwritten only when it compares greater than the new one
				// in the enum's order.
				if(Singleton<InventoryManager>.Instance.GetLevelGrade(levelName) > newGrade) {
					Singleton<InventoryManager>.Instance.SetLevelGrade(levelName, newGrade);
				}
			} else {
				award += Constants.AWARD_BEAT_LEVEL;
				resultsStuff.payouts[ResultsInfo.PayoutType.BeatLevel] = Constants.AWARD_BEAT_LEVEL;
			
				if(Singleton<TrackObjectives>.Instance.CalculateResults()) {
					completedObjectives.Add (objective);
					completedObjective = true;
					// This is read before CompleteCurrentLevel is called, so it shows the state
					// from before this run is reported.
					bool completedObjectivePreviously = Singleton<ObjectivesManager>.Instance.IsObjectiveCompleted(levelName, objective);
					if (!completedObjectivePreviously) {
						resultsStuff.payouts[ResultsInfo.PayoutType.CompletedObjective] = Constants.AWARD_OBJECTIVE_COMPLETE;
						award += Constants.AWARD_OBJECTIVE_COMPLETE;
					} else {
						resultsStuff.payouts[ResultsInfo.PayoutType.CompletedObjectiveAgain] = Constants.AWARD_OBJECTIVE_AGAIN;
						award += Constants.AWARD_OBJECTIVE_AGAIN;
					}
				}
			}


			Analytics.LogEvent("Levels:Completed:" + levelName);
			
			if (completedObjective) {
				Analytics.LogEvent("Objective:Completed:" + objective);
				Analytics.LogEvent("Levels:Completed:" + levelName + ":Objective:" + objective);
			} else {
				Analytics.LogEvent("Objective:Failed:" + objective);
				Analytics.LogEvent("Levels:Failed:" + levelName + ":Objective:" + objective);
			}
			
			// For new medals!
			Singleton<InventoryManager>.Instance.IncrementCount(InventoryManager.Count.LevelCompleted);
			
			Logger.Log("Objective Complete: " + objective + " - " + completedObjective);
			
			// The list always holds CompleteLevel, plus GotSecret, Coins or the selected objective
			// when each was earned.
			Singleton<GameProgression>.Instance.CompleteCurrentLevel(completedObjectives.ToArray());

			if(Singleton<ObjectivesManager>.Instance.ObjectivesComplete >= NUM_QUESTS_FOR_ALT_EMAIL && 
			   !Singleton<InventoryManager>.Instance.GetEvent(InventoryManager.SpecialEvents.DID_SOME_QUESTS)) {
				Singleton<InventoryManager>.Instance.SetEvent(InventoryManager.SpecialEvents.DID_SOME_QUESTS, true);
			}

			Singleton<AchievementUnlocker>.Instance.LevelCompleted(levelName, gotHat, completedObjective, completedExtraObjective, objective);
			Singleton<AchievementUnlocker>.Instance.CheckLevelDeaths();
			if(!usedCheckpoint) {
				Singleton<AchievementUnlocker>.Instance.SetSpecialCheckpointAchievement(levelName);
			}

			KnightMotion motion = player.GetComponent<KnightMotion>();
			if (motion) {
				motion.LevelEnd(transform.position, completedObjective);
			}
			
			// Failure stays unless an objective was completed. After that, Bowling is checked
			// first, then an S grade, then whether the level still needs S ranks, with Normal as
			// the fallback.
			MusicController.VictoryType victorySound = MusicController.VictoryType.Failure;

			if (completedObjective) {
				if (objective == ObjectivesManager.ObjectiveType.Bowling) {
					victorySound = MusicController.VictoryType.Bowling;
				} else if (resultsStuff.earnedGrade == InventoryManager.LevelGrade.S) {
					victorySound = MusicController.VictoryType.SRank;
				} else if (Singleton<MasterOfUnlocking>.Instance.GetNeedSRanks(levelName)) {
					victorySound = MusicController.VictoryType.Knightmare;
				} else {
					victorySound = MusicController.VictoryType.Normal;
				}
			}

			Singleton<MusicController>.Instance.PlayVictory(victorySound);
			
			// The award here is the sum of every payouts entry set above.
			Singleton<InventoryManager>.Instance.AddNotes(award);
			
			
			// Both waits come before the timeScale change, since WaitForSeconds runs on scaled
			// time and would never end at zero.
			yield return new WaitForSeconds(victoryAnimationDelay);
			
			while (Singleton<UIManager>.Instance.AchievementShowing) {
				yield return null;
			}

			Time.timeScale = 0;
			Singleton<InventoryManager>.Instance.AllowSaves = true;
			// Set only now because completedObjective was final earlier, but the results screen is
			// the first to read it.
			resultsStuff.completedObjectiveThisRun = completedObjective;
			Singleton<HUDManager>.Instance.Hide();
			Singleton<UIManager>.Instance.ShowResults(resultsStuff);
		} else {
			// The analytics event uses the GameObject's name rather than the level name from
			// progression.
			Analytics.LogEvent("Tournament:Levels:Completed:" + gameObject.name);
			// Tournament going say victory
			Singleton<HUDManager>.Instance.LevelEnd();
			Singleton<MusicController>.Instance.PlayVictory(MusicController.VictoryType.Normal);
			KnightMotion motion = player.GetComponent<KnightMotion>();
			if (motion) {
				// The motion is always told the objective was met in tournaments.
				motion.LevelEnd(transform.position, true);
			}
			yield return new WaitForSeconds(victoryAnimationDelay);
			Time.timeScale = 0;
			// Time is left at zero here, as in the results branch.
			Singleton<TournamentManager>.Instance.PlayNextLevel();
		}
	}
}
