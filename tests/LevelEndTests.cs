/*
 * Runs the default level to its finish line and checks what the level end produces: grade, payouts
 * into the wallet, saved grade and objectives, events, achievements, music and the HUD gear.
 * Finish builds a course of coins, an optional hat and the end, then runs until the results screen
 * exists; Results reads that screen's private results through reflection. Setup that must come
 * before the level, such as preset grades or a selected objective, goes in the beforeLevel
 * callback. Wallet values are captured there too, so payouts can be measured as differences.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using Payout = LevelEnd.ResultsInfo.PayoutType;
using Grade = InventoryManager.LevelGrade;
using Type = ObjectivesManager.ObjectiveType;

public class LevelEndTests {
	const string Level = LevelScene.DefaultLevel;

	/// <summary>
	/// Loads the level with coins at x = 8.. (those past <paramref name="reached"/> hang out of
	/// reach), the hat (gear) when asked, and the end at x = 25; runs until the results show.
	/// </summary>
	static ResultsScreen Finish(int coins, int reached, bool hat, System.Action beforeLevel = null) {
		// Coin i sits at x 8 + i, and coins from index reached onward are lifted 10 units out of
		// the knight's path, so exactly reached coins can be collected. The hat pickup sits at x
		// 14.
		Assert.True(LevelScene.Load(() => {
			for (int i = 0; i < coins; i++) {
				LevelScene.FinishPickup(HitRecord.HitType.Coin, 8 + i).transform.position += i < reached ? Vector3.zero : Vector3.up * 10f;
			}
			if (hat) {
				LevelScene.FinishPickup(HitRecord.HitType.Gear, 14);
			}
			LevelScene.FinishLine(25);
		}, Level, () => {
			// The music setup runs before any caller setup, and the World1 clip is asserted to be
			// playing once the load returns.
			LevelScene.FinishMusic();
			if (beforeLevel != null) {
				beforeLevel();
			}
		}));
		Assert.Contains("World1", LevelScene.PlayingClips());
		// The results prefab is set up after the load, and RunUntil then allows up to 600 steps
		// for the screen to appear.
		LevelScene.ResultsPrefab();
		Assert.True(EngineHost.RunUntil(() => Object.FindObjectOfType<ResultsScreen>() != null, 600));
		return Object.FindObjectOfType<ResultsScreen>();
	}

	static LevelEnd.ResultsInfo Results(ResultsScreen screen) {
		// Reads the private results field by name. If that field is renamed, GetField returns null
		// and GetValue throws.
		return (LevelEnd.ResultsInfo)typeof(ResultsScreen).GetField("results", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(screen);
	}

	[Fact]
	public void TheKnightReachingTheEndIsPaidGradedSavedAndShownTheResults() {
		int wallet = 0;
		ResultsScreen screen = Finish(4, 4, true, () => {
			// Ten objectives done before: this finish sends the quests mail event.
			foreach (string level in new[] { "Get Yourself Learned Part 2", "EasySpeed", "HeadScratcher", "CloudHopper", "SkyHigh" }) {
				Singleton<InventoryManager>.Instance.SetLevelObjectiveComplete(level, Type.CompleteLevel);
				Singleton<InventoryManager>.Instance.SetLevelObjectiveComplete(level, Type.Coins);
			}
			// UpdateStatistics recounts the objectives just completed, so the finish sees all ten
			// of them.
			Singleton<ObjectivesManager>.Instance.UpdateStatistics();
			wallet = Singleton<InventoryManager>.Instance.GetWallet();
		});
		InventoryManager inventory = Singleton<InventoryManager>.Instance;
		LevelEnd.ResultsInfo results = Results(screen);
		Assert.Equal(Grade.S, results.earnedGrade);
		Assert.True(results.secretFound && results.completedObjectiveThisRun);
		// Payout keys are compared in order: the no-checkpoint award, collected coins, then the
		// first S rank.
		Assert.Equal(new[] { Payout.NoCheckpoints, Payout.CollectedCoins, Payout.SRank }, results.payouts.Keys.ToArray());
		// The wallet gain is the sum of the three payouts; the 4 is one per coin reached, matching
		// the CollectedCoins payout that the grade theory checks against reached.
		Assert.Equal(50 + 4 + 150, inventory.GetWallet() - wallet);
		Assert.Equal(Grade.S, inventory.GetLevelGrade(Level));
		foreach (Type objective in new[] { Type.CompleteLevel, Type.Coins, Type.GotSecret }) {
			Assert.True(inventory.GetLevelObjectiveComplete(Level, objective), objective.ToString());
		}
		Assert.False(inventory.GetLevelObjectiveComplete(Level, Type.RedCoins));
		Assert.True(inventory.GetEvent(InventoryManager.SpecialEvents.FOUND_A_HAT));
		Assert.True(inventory.GetEvent(InventoryManager.SpecialEvents.DID_SOME_QUESTS));
		Assert.Equal(1, inventory.GetCount(InventoryManager.Count.LevelCompleted));
		// Achievements are compared after sorting, so the order in which they unlock does not
		// matter.
		Assert.Equal(new[] { "first_level", "found_hat", "all_coins", "s_rank", "no_deaths", "no_checkpoints" }.OrderBy(a => a), PlatformAchievements.Unlocked.OrderBy(a => a));
		Assert.Contains("SRank", LevelScene.PlayingClips());
		// The level's music fades out, though time is frozen.
		Assert.True(EngineHost.RunUntil(() => !LevelScene.PlayingClips().Contains("World1"), 300));
		// The knight stopped at the end, time froze, saves are written again, the HUD is away.
		Assert.Equal(25f, LevelScene.Player.transform.position.x, 2);
		Assert.Equal(0f, Time.timeScale);
		Assert.True(inventory.AllowSaves);
		// The grade icon appears later. Its sprite name is compared only if it shows within the
		// limit; otherwise null is compared and the assert fails.
		Assert.Equal("gradeS", EngineHost.RunUntil(() => screen.levelGradeIcon.gameObject.activeSelf, 300) ? screen.levelGradeIcon.spriteName : null);
		Assert.Empty(EngineHost.Errors);
	}

	/// <summary>
	/// Rows: four reachable coins give A. Five coins with one out of reach give B. Three of four
	/// reached earns C, but a saved B is kept. All coins plus the hat earns S, and over a saved S
	/// it pays SRankAgain.
	/// </summary>
	[Theory]
	[InlineData(4, 4, false, Grade.Incomplete, Grade.A, Grade.A, "Normal")]
	[InlineData(5, 4, false, Grade.Incomplete, Grade.B, Grade.B, "Normal")]
	[InlineData(4, 3, false, Grade.B, Grade.C, Grade.B, "Normal")]
	[InlineData(4, 4, true, Grade.S, Grade.S, Grade.S, "SRank")]
	public void TheGradeFollowsCoinsAndHatAndTheBestGradeIsKept(int coins, int reached, bool hat, Grade before, Grade earned, Grade kept, string music) {
		ResultsScreen screen = Finish(coins, reached, hat, () => {
			// Incomplete means no grade is preset.
			if (before != Grade.Incomplete) {
				Singleton<InventoryManager>.Instance.SetLevelGrade(Level, before);
			}
		});
		LevelEnd.ResultsInfo results = Results(screen);
		Assert.Equal(earned, results.earnedGrade);
		Assert.Equal(kept, Singleton<InventoryManager>.Instance.GetLevelGrade(Level));
		Assert.Equal(reached, results.payouts[Payout.CollectedCoins]);
		// SRankAgain is paid only when S is earned over a saved S. SRank is never paid in these
		// rows, since the only S row already held S.
		Assert.Equal(earned == Grade.S && before == Grade.S, results.payouts.ContainsKey(Payout.SRankAgain));
		Assert.False(results.payouts.ContainsKey(Payout.SRank));
		// The Coins objective is saved only when every coin was reachable.
		Assert.Equal(coins == reached, Singleton<InventoryManager>.Instance.GetLevelObjectiveComplete(Level, Type.Coins));
		Assert.Contains(music, LevelScene.PlayingClips());
		Assert.Empty(EngineHost.Errors);
	}

	/// <summary>
	/// Rows: all three coins meet the red-coin objective for the first time and pay 75. Met again,
	/// they pay the repeat award of 20. With one coin out of reach the objective fails; BeatLevel
	/// stands in as the payout and the expected award is 0.
	/// </summary>
	[Theory]
	[InlineData(true, false, Payout.CompletedObjective, 75, "Normal")]
	[InlineData(true, true, Payout.CompletedObjectiveAgain, 20, "Normal")]
	[InlineData(false, false, Payout.BeatLevel, 0, "Failure")]
	public void AnObjectivePaysInFullOnceThenTheRepeatAwardAndIsNotGraded(bool allCoins, bool doneBefore, Payout payout, int award, string music) {
		int wallet = 0;
		ResultsScreen screen = Finish(3, allCoins ? 3 : 2, false, () => {
			// With the red-coin objective selected, the run is not graded, so the saved grade
			// stays Incomplete in every row.
			Singleton<ObjectivesManager>.Instance.SelectedObjective = Type.RedCoins;
			if (doneBefore) {
				Singleton<InventoryManager>.Instance.SetLevelObjectiveComplete(Level, Type.RedCoins);
			}
			wallet = Singleton<InventoryManager>.Instance.GetWallet();
		});
		InventoryManager inventory = Singleton<InventoryManager>.Instance;
		LevelEnd.ResultsInfo results = Results(screen);
		Assert.Equal(allCoins, results.completedObjectiveThisRun);
		Assert.Equal(Constants.AWARD_BEAT_LEVEL, results.payouts[Payout.BeatLevel]);
		// BeatLevel is always present, so the condition maps the failure row to 0 instead of
		// reading the beat-level award.
		Assert.Equal(award, results.payouts.ContainsKey(payout) && payout != Payout.BeatLevel ? results.payouts[payout] : 0);
		// The payouts hold three entries when the objective pays and two otherwise.
		Assert.Equal(allCoins ? 3 : 2, results.payouts.Count);
		// Wallet gain is the no-checkpoint award plus the beat-level award plus the objective
		// award; in the first row that last term is 75.
		Assert.Equal(Constants.AWARD_NO_CHECKPOINTS + Constants.AWARD_BEAT_LEVEL + award, inventory.GetWallet() - wallet);
		// An objective met in an earlier run stays saved even when this run missed it.
		Assert.Equal(allCoins || doneBefore, inventory.GetLevelObjectiveComplete(Level, Type.RedCoins));
		Assert.True(inventory.GetLevelObjectiveComplete(Level, Type.CompleteLevel));
		Assert.Equal(Grade.Incomplete, inventory.GetLevelGrade(Level));
		Assert.Contains(music, LevelScene.PlayingClips());
		Assert.Empty(EngineHost.Errors);
	}

	[Fact]
	public void InATournamentTheEndGoesOnToTheNextTournamentLevel() {
		int wallet = 0;
		// With a tournament active, finishing goes straight to another gameplay level with no
		// results screen, and nothing is paid or saved for this level.
		Assert.True(LevelScene.Load(() => LevelScene.FinishLine(15), Level, () => {
			Singleton<TournamentManager>.Instance.TournamentActive = true;
			wallet = Singleton<InventoryManager>.Instance.GetWallet();
		}));
		LevelScene.FinishMusic();
		// Time freezes at the end before the level changes, and the Normal music plays in the
		// meantime.
		Assert.True(EngineHost.RunUntil(() => Time.timeScale == 0f, 600));
		Assert.Contains("Normal", LevelScene.PlayingClips());
		Assert.True(EngineHost.RunUntil(() => Application.loadedLevelName != Level, 600));
		Assert.True(Singleton<GameProgression>.Instance.IsGameplayLevel(Application.loadedLevelName));
		Assert.Equal(Type.Tournament, Singleton<ObjectivesManager>.Instance.SelectedObjective);
		InventoryManager inventory = Singleton<InventoryManager>.Instance;
		Assert.Equal(wallet, inventory.GetWallet());
		Assert.False(inventory.GetLevelObjectiveComplete(Level, Type.CompleteLevel));
		Assert.Null(Object.FindObjectOfType<ResultsScreen>());
		Assert.Empty(EngineHost.Errors);
	}

	[Fact]
	public void TheGearShowsTheKnightWindingDownAndUpAndStopsAtTheEnd() {
		GearParams gear = null;
		// The wind lasts 10 seconds here, and the bar starts full, 200 wide and green, with the
		// key animation playing.
		Assert.True(LevelScene.Load(() => {
			gear = LevelScene.GearHud();
			LevelScene.Inventory.lifeTime = 10f;
			// The key's pickup effect flies to the gear over the gear's wait.
			UIWindUpEffect flight = LevelScene.Prefab("KeyFlight").AddComponent<UIWindUpEffect>();
			flight.duration = gear.windUpKeyDelay;
			flight.emissionDuration = 0.2f;
			flight.delayAfterTargetReached = 0.5f;
			flight.emitter = flight.gameObject.AddComponent<ParticleSystem>();
			// The wind-up key pickup at x 42 uses the flight object as its death effect, so
			// collecting it launches the flight toward the gear.
			LevelScene.FinishPickup(HitRecord.HitType.WindUpKey, 42).deathEffect = flight.gameObject;
			LevelScene.FinishLine(60);
		}));
		LevelScene.ResultsPrefab();
		Animation key = gear.keyAnimation;
		Assert.True(key.gameObject.activeSelf && !gear.fakeKeySprite.activeSelf && key.isPlaying);
		Assert.Equal(200, gear.barSprite.width);
		Assert.Equal(LevelScene.GearGreen, gear.barSprite.color);

		// Ten seconds of wind: at about a third left the bar is yellow and a third of its width.
		Assert.True(EngineHost.RunUntil(() => LevelScene.Player.transform.position.x > 40f, 600));
		Assert.Equal(LevelScene.GearYellow, gear.barSprite.color);
		// About a third of 200 is 67, and the 60 to 90 range allows for the frames before x 40 is
		// passed.
		Assert.InRange(gear.barSprite.width, 60, 90);
		Assert.Equal(1f, key["KeyTurn"].speed);

		// The key winds it up: the bar waits for the key's flight, then grows, turning the key back.
		Assert.True(EngineHost.RunUntil(() => gear.barSprite.color == LevelScene.GearGreen, 60));
		UIWindUpEffect effect = Object.FindObjectOfType<UIWindUpEffect>();
		// The width holds while the flight is under way: 0.3 seconds later it is unchanged, the
		// effect is still short of the key, and its emission has ended after its 0.2 seconds.
		int width = gear.barSprite.width;
		EngineHost.RunSeconds(0.3f);
		Assert.Equal(width, gear.barSprite.width);
		Assert.InRange(effect.transform.position.x, gear.KeyPosition.x + 1f, 41f);
		Assert.Equal(0f, effect.emitter.emissionRate);
		Assert.True(EngineHost.RunUntil(() => gear.barSprite.width > width, 30));
		Assert.Equal(gear.KeyPosition, effect.transform.position);
		// While the bar grows, the key's KeyTurn animation plays backward at speed -2.
		Assert.Equal(-2f, key["KeyTurn"].speed);
		Assert.True(EngineHost.RunUntil(() => gear.barSprite.width > 180, 60));
		// The flight object is destroyed after reaching the key and waiting its 0.5 seconds there.
		Assert.True(EngineHost.RunUntil(() => effect == null, 30));

		// At the end the gear stops and the knight's wind no longer moves it.
		Assert.True(EngineHost.RunUntil(() => !key.isPlaying, 300));
		// Once the key stops at the end, the bar colour stays fixed for another second, and then
		// the HUD hides.
		Color color = gear.barSprite.color;
		EngineHost.RunSeconds(1);
		Assert.Equal(color, gear.barSprite.color);
		Assert.True(EngineHost.RunUntil(() => !Singleton<HUDManager>.Instance.hudRoot.activeSelf, 300));
		Assert.Empty(EngineHost.Errors);
	}

	[Fact]
	public void ADeathOnTheWayCostsTheNoCheckpointAwardAndItsAchievements() {
		// The spikes at x 10 lie past the checkpoint at x 5. After the respawn the knight is
		// started with a jump and jumps again past x 7, before the spikes.
		Assert.True(LevelScene.Load(() => {
			LevelScene.Trigger("Checkpoint", 5f).AddComponent<LevelCheckpoint>();
			LevelScene.Hazard("Spikes", 10f, HitRecord.HitType.Default);
			LevelScene.FinishLine(25);
		}));
		LevelScene.ResultsPrefab();
		LevelScene.Until(() => LevelScene.Knight.Style == KnightMotion.MovementStyle.Death, 120);
		LevelScene.Until(() => LevelScene.Body.isKinematic && !Singleton<GameProgression>.Instance.LoadInProgress());
		LevelScene.Press("Jump", 2);
		LevelScene.Until(() => LevelScene.Player.transform.position.x > 7f);
		LevelScene.Press("Jump", 2);
		LevelScene.Until(() => Object.FindObjectOfType<ResultsScreen>() != null, 600);
		LevelEnd.ResultsInfo results = Results(Object.FindObjectOfType<ResultsScreen>());
		// With a death on record, only the collected-coins payout remains, and first_level is the
		// only achievement that unlocks.
		Assert.Equal(new[] { Payout.CollectedCoins }, results.payouts.Keys.ToArray());
		Assert.True(Singleton<InventoryManager>.Instance.GetLevelObjectiveComplete(Level, Type.CompleteLevel));
		Assert.Equal(new[] { "first_level" }, PlatformAchievements.Unlocked);
		Assert.Empty(EngineHost.Errors);
	}

	[Fact]
	public void TheKeyTurnsForwardWhileTheFullBarStandsStill() {
		GearParams gear = null;
		// With nothing yet having run the wind down, the bar is full five frames in and the key
		// turns forward at speed 1.
		Assert.True(LevelScene.Load(() => gear = LevelScene.GearHud()));
		EngineHost.RunFrames(5);
		Assert.Equal(200, gear.barSprite.width);
		Assert.Equal(1f, gear.keyAnimation["KeyTurn"].speed);
		Assert.Empty(EngineHost.Errors);
	}
}
