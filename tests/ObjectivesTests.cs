/*
 * Checks how completed objectives are saved, counted and shown. GameProgression.CompleteLevel
 * feeds ObjectivesManager and InventoryManager, which drive the total label, achievements and
 * award items. TrackObjectives judges each objective from the hits, removals and kills of the
 * current run. A restarted game reports achievements from counts saved in the earlier run, and
 * every result is read through singletons, labels and PlatformAchievements.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using Type = ObjectivesManager.ObjectiveType;

public class ObjectivesTests {
	const string Level1 = "Get Yourself Learned Part 1";

	[Fact]
	public void CompletingALevelSavesItsObjectivesAndTheTotalShows() {
		Host.Boot();
		InventoryManager inventory = Singleton<InventoryManager>.Instance;
		inventory.SetLevelObjectiveComplete("EasySpeed", Type.CompleteLevel);
		ShowTotalObjectivesCompleted total = new GameObject("Total").AddComponent<ShowTotalObjectivesCompleted>();
		total.label = new GameObject("Label").AddComponent<UILabel>();
		EngineHost.RunFrames(2);
		// The label shows completed objectives over a fixed total, with one done so far.
		Assert.Equal("1/23", total.label.text);

		// GotSecret is saved too, though the level does not list it as an objective.
		Singleton<GameProgression>.Instance.CompleteLevel(Level1, new[] { Type.CompleteLevel, Type.Coins, Type.GotSecret });
		EngineHost.RunFrame();
		// Worked example: three types were passed but the count only goes from 1 to 3. GotSecret
		// is stored for the level without adding to the total.
		Assert.Equal("3/23", total.label.text);
		ObjectivesManager objectives = Singleton<ObjectivesManager>.Instance;
		Assert.True(objectives.IsObjectiveCompleted(Level1, Type.GotSecret));
		// The level's own count is 2 as well, for CompleteLevel and Coins.
		Assert.Equal(2, objectives.GetNumberObjectivesCompleteForLevel(Level1));
		Assert.False(PlatformAchievements.IsUnlocked(AchievementUnlocker.ALL_OBJECTIVES_LEVEL));

		// The last objective of the level unlocks its achievement; a level's award item is given.
		Singleton<GameProgression>.Instance.CompleteLevel(Level1, new[] { Type.RedCoins });
		// RedCoins finishes the level's objectives. That unlocks the per-level achievement but not
		// the whole-game one.
		Assert.True(PlatformAchievements.IsUnlocked(AchievementUnlocker.ALL_OBJECTIVES_LEVEL));
		Assert.False(PlatformAchievements.IsUnlocked(AchievementUnlocker.ALL_OBJECTIVES_GAME));
		Assert.False(inventory.GetOwned("body_knightmare"));
		Singleton<GameProgression>.Instance.CompleteLevel("KnightmareTraining", new[] { Type.CompleteLevel });
		Assert.True(inventory.GetOwned("body_knightmare"));
		// Worked example: 1 (EasySpeed) + 2 (first Level1 call) + 1 (RedCoins) + 1
		// (KnightmareTraining) = 5, with GotSecret still left out.
		Assert.Equal(5, objectives.ObjectivesComplete);
		Assert.Empty(EngineHost.Errors);
	}

	[Fact]
	public void TheHudCountsTheSelectedObjectiveDuringTheRun() {
		ObjectiveHUDParams hud = null;
		Assert.True(LevelScene.Load(() => {
			hud = LevelScene.Inactive("ObjectiveHUD", null).AddComponent<ObjectiveHUDParams>();
			hud.objectiveText = hud.gameObject.AddComponent<UILabel>();
			LevelScene.Player.GetComponent<TrackObjectives>().objectiveHUD = hud;
			for (int i = 0; i < 4; i++) {
				// Four coin pickups make the HUD total of 4, and the fourth is lifted 10 units out
				// of the player's reach. The lifted fairy does not enter the coin total.
				LevelScene.FinishPickup(HitRecord.HitType.Coin, 8 + i).transform.position += i < 3 ? Vector3.zero : Vector3.up * 10f;
			}
			LevelScene.FinishPickup(HitRecord.HitType.Fairy, 5).transform.position += Vector3.up * 10f;
		}, LevelScene.DefaultLevel, () => Singleton<ObjectivesManager>.Instance.SelectedObjective = Type.RedCoins));
		Assert.Equal("0/4", hud.objectiveText.text);
		Assert.True(EngineHost.RunUntil(() => LevelScene.Player.transform.position.x > 12f, 300));
		// Three reachable coins are collected by the time the player passes x 12.
		Assert.Equal("3/4", hud.objectiveText.text);
		Assert.Equal(3, Singleton<TrackObjectives>.Instance.Total);
		Assert.Empty(EngineHost.Errors);
	}

	[Fact]
	public void EachObjectiveIsMetOnlyByWhatTheRunDid() {
		Host.Boot();
		GameObject player = new GameObject("Player");
		player.tag = "Player";
		TrackObjectives track = player.AddComponent<TrackObjectives>();
		track.rollTimeGoal = 1f;
		HitObject[] things = new HitObject[5];
		HitRecord.HitType[] types = { HitRecord.HitType.Fairy, HitRecord.HitType.Fairy, HitRecord.HitType.Bowling, HitRecord.HitType.DeathCoin, HitRecord.HitType.DeathCoin };
		for (int i = 0; i < things.Length; i++) {
			things[i] = new GameObject("Thing" + i).AddComponent<HitObject>();
			things[i].hitType = types[i];
		}
		EngineHost.RunFrame();
		ObjectivesManager objectives = Singleton<ObjectivesManager>.Instance;
		// Selects the objective and asks TrackObjectives whether the run so far meets it. The
		// selection lives on a shared singleton, so each call replaces the previous one.
		System.Func<Type, bool> met = objective => {
			objectives.SelectedObjective = objective;
			return track.CalculateResults();
		};
		Type[] kinds = { Type.Fairy, Type.Bowling, Type.DeathCoins, Type.Rain, Type.Pacifist, Type.Roll, Type.Coins, Type.Boss };
		// With nothing done yet, Rain, Pacifist and Boss hold, and the objectives that need hits
		// or rolling do not.
		Assert.Equal(new[] { false, false, false, true, true, false, false, true }, kinds.Select(met));

		// Half of each kind done.
		player.SendMessage("ReceivedHit", HitRecord.HitType.Fairy);
		// Removing one of the two death coins through the checkpoint registry counts toward
		// DeathCoins.
		Singleton<CheckpointRegistry>.Instance.DestroyObject(things[3].gameObject);
		for (int i = 0; i < 15; i++) {
			EngineHost.RunFrame();
			// Rolling is reported once per frame. These 15 frames fall short of the 1 s goal, and
			// only the second loop's further 15 reach it.
			track.Rolling();
		}
		Assert.Equal(new[] { false, false, false, true, true, false, false, true }, kinds.Select(met));

		// All of each kind done, and rain and an enemy kill spoil their objectives.
		player.SendMessage("ReceivedHit", HitRecord.HitType.Fairy);
		player.SendMessage("ReceivedHit", HitRecord.HitType.Bowling);
		player.SendMessage("ReceivedHit", HitRecord.HitType.Rain);
		Singleton<CheckpointRegistry>.Instance.DestroyObject(things[4].gameObject);
		Singleton<AchievementUnlocker>.Instance.IncreaseEnemiesKilled(LevelScene.DefaultLevel);
		for (int i = 0; i < 15; i++) {
			EngineHost.RunFrame();
			track.Rolling();
		}
		// Every collection objective is now met. The rain hit spoils Rain, the kill spoils
		// Pacifist, Coins is still unmet and Boss still holds.
		Assert.Equal(new[] { true, true, true, false, false, true, false, true }, kinds.Select(met));
		// A new level (or a restart) forgets the kill.
		Singleton<AchievementUnlocker>.Instance.NewLevel();
		Assert.True(met(Type.Pacifist));
		Assert.Empty(EngineHost.Errors);
	}

	[Fact]
	public void AContinuedGameReportsItsAchievementsAndTheCountsItReached() {
		string save = Host.NewSaveFolder();
		Assert.True(Host.StartGame(save));
		InventoryManager inventory = Singleton<InventoryManager>.Instance;
		// The event string marks the S-rank achievement as earned in this save.
		inventory.SetEventString("ACHIEVEMENT_" + AchievementUnlocker.S_RANK, true);
		inventory.AddNotes(1000);
		Assert.True(inventory.BuyItem("helm_horned", 300));
		Assert.True(inventory.BuyItem("body_chainmail", 500));
		// Worked example: i from 0 to 9 gives 10 level completions and the other 99 steps give
		// enemy kills. On the next start only complete_10_levels, s_rank and tournament_played are
		// reported, with nothing for the kills or purchases.
		for (int i = 0; i < 109; i++) {
			inventory.IncrementCount(i < 10 ? InventoryManager.Count.LevelCompleted : InventoryManager.Count.EnemiesKilled);
		}
		inventory.IncrementCount(InventoryManager.Count.TournamentPlays);
		// Quitting ends the run, so the next StartGame reads the same save folder anew.
		EngineHost.Quit();

		Assert.True(Host.StartGame(save));
		Assert.Equal(new[] { "complete_10_levels", "s_rank", "tournament_played" }, PlatformAchievements.Unlocked.OrderBy(a => a));
		Assert.Empty(EngineHost.Errors);
	}
}
