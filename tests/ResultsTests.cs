/*
 * Opens the level's scene, recreates the state LevelEnd leaves, and hands a ResultsInfo to
 * UIManager. The tests then check the bonus bars counting up, the grade stamp, the hat, the
 * confetti and the objective checkmark, plus where the Continue and Replay buttons lead. Bar turns
 * each bonus bar into one string, either "hidden" or the description and price with " failed"
 * added when the price uses the failed colour. That lets a whole screen be compared as a single
 * array.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using Payout = LevelEnd.ResultsInfo.PayoutType;
using Type = ObjectivesManager.ObjectiveType;

public class ResultsTests {
	const string Level = "Get Yourself Learned Part 1";

	/// <summary>
	/// The level's scene is open and finished as LevelEnd leaves it (time frozen, the run's
	/// objectives saved); the results are handed to UIManager.
	/// </summary>
	static ResultsScreen Show(LevelEnd.ResultsInfo results) {
		Host.Boot();
		// The scene is registered with an empty builder; only its name matters here.
		EngineHost.RegisterScene(Level, () => { });
		EngineHost.LoadFirstScene(Level);
		EngineHost.RunFrame();
		LevelScene.ResultsPrefab();
		if (results.completedObjectiveThisRun) {
			Singleton<InventoryManager>.Instance.SetLevelObjectiveComplete(Level, results.objectiveType);
		}
		// The count-up below still advances while timeScale is 0, so the screen's animation cannot
		// rely on scaled time.
		Time.timeScale = 0;
		Singleton<UIManager>.Instance.ShowResults(results);
		return Object.FindObjectOfType<ResultsScreen>();
	}

	static LevelEnd.ResultsInfo Results(Type objective, bool completed, LevelEnd.ResultsInfo.PayoutType first, int firstPayout) {
		LevelEnd.ResultsInfo results = new LevelEnd.ResultsInfo { levelName = Level, objectiveType = objective, completedObjectiveThisRun = completed };
		// Only one payout is set here; payout types left unset show as "+ 0".
		results.payouts[first] = firstPayout;
		return results;
	}

	static string Bar(ResultsBarParams bar) {
		if (!bar.gameObject.activeSelf) {
			return "hidden";
		}
		// A bar counts as failed only when its price label is set to the failed colour.
		bool failed = bar.priceLabel.GetComponent<ColorSelector>().SelectedColor == ColorSwatch.ColorName.ResultsBonusPayoutFailed;
		return bar.descriptionLabel.text + " " + bar.priceLabel.text + (failed ? " failed" : "");
	}

	[Fact]
	public void TheResultsCountUpStampTheGradeAndContinueToTheNextLevel() {
		LevelEnd.ResultsInfo results = Results(Type.CompleteLevel, true, Payout.NoCheckpoints, 50);
		results.secretFound = true;
		results.earnedGrade = InventoryManager.LevelGrade.S;
		results.payouts[Payout.CollectedCoins] = 12;
		results.payouts[Payout.SRank] = 150;
		ResultsScreen screen = Show(results);
		Assert.Equal(Level, screen.titleLabel.text);
		// At first only the coins bar shows, at zero; the other two stay hidden until the count
		// reaches them.
		Assert.Equal(new[] { "ResultsCollectedCoins + 0", "hidden", "hidden" }, screen.bonusBars.Select(Bar));
		Assert.False(screen.hatFound.activeSelf || screen.levelGradeIcon.gameObject.activeSelf);

		// The first bar counts the coins up, with the counting sound looping meanwhile.
		AudioClip counting = screen.bonusBars[0].coinCounterLoopSFX;
		// The count reaches "+ 6", half of the 12 coins, while the counting loop is still playing.
		Assert.True(EngineHost.RunUntil(() => screen.bonusBars[0].priceLabel.text == "+ 6", 100));
		Assert.True(Singleton<AudioManager>.Instance.IsLoopingPlaying(counting));
		Assert.False(screen.hatFound.activeSelf);
		Assert.True(EngineHost.RunUntil(() => screen.bonusBars[2].priceLabel.text == "+ 50", 900));
		EngineHost.RunSeconds(1);
		Assert.False(Singleton<AudioManager>.Instance.IsLoopingPlaying(counting));
		// The bars appear in the order coins, S rank, no checkpoints. NoCheckpoints was assigned
		// first, so the order does not follow insertion.
		Assert.Equal(new[] { "ResultsCollectedCoins + 12", "ResultsSRank + 150", "ResultsNoCheckpoints + 50" }, screen.bonusBars.Select(Bar));
		Assert.True(screen.hatFound.activeSelf);
		Assert.Equal("gradeS", screen.levelGradeIcon.spriteName);
		Assert.True(screen.levelGradeIcon.gameObject.activeSelf);
		Assert.Equal(Vector3.one, screen.levelGradeIcon.transform.localScale);
		Assert.Equal(1, screen.confettiAnchor.transform.childCount);
		// The grade stamp stands for the complete-level objective: no checkmark.
		Assert.False(screen.completedObjectiveCheck.activeSelf);

		// Continue: on to level select with the next level pending.
		screen.GetComponentsInChildren<UIDialogBoxButton>()[0].OnClick();
		Assert.True(EngineHost.RunUntil(() => Application.loadedLevelName == "LevelSelect", 300));
		Assert.Equal("Get Yourself Learned Part 2", Singleton<GameProgression>.Instance.PendingLevel);
		Assert.Empty(EngineHost.Errors);
	}

	[Theory]
	[InlineData(true, false, "ResultsCompletedObjective + 75", true)]
	[InlineData(true, true, "ResultsCompletedObjectiveAgain + 20", true)]
	[InlineData(false, false, "ResultsCompletedObjective + 0 failed", false)]
	public void TheObjectiveBarShowsTheAwardOrTheFailureAndReplayOffersTheLevelAgain(bool completed, bool again, string objectiveBar, bool checkmark) {
		// The BeatLevel payout of 20 shows as ResultsCompletedChapter, and NoCheckpoints is never
		// set, so it shows "+ 0 failed".
		LevelEnd.ResultsInfo results = Results(Type.RedCoins, completed, Payout.BeatLevel, 20);
		if (completed) {
			// A first completion pays 75 and a repeat pays 20; a failed run sets neither.
			results.payouts[again ? Payout.CompletedObjectiveAgain : Payout.CompletedObjective] = again ? 20 : 75;
		}
		ResultsScreen screen = Show(results);
		EngineHost.RunSeconds(10);
		Assert.Equal(new[] { "ResultsCompletedChapter + 20", objectiveBar, "ResultsNoCheckpoints + 0 failed" }, screen.bonusBars.Select(Bar));
		Assert.False(screen.levelGradeIcon.gameObject.activeSelf);
		// Confetti appears only when the objective was completed on this run.
		Assert.Equal(completed, screen.confettiAnchor.transform.childCount == 1);
		Assert.Equal(checkmark, screen.completedObjectiveCheck.activeSelf);
		Assert.Equal("crest_diamond_on", screen.objectiveIcon.spriteName);

		// Replay: the level-start dialog of this level, with the objective still selected.
		Singleton<ObjectivesManager>.Instance.SelectedObjective = Type.RedCoins;
		// The second dialog button is Replay; it opens the level-start dialog on top after one
		// frame.
		screen.GetComponentsInChildren<UIDialogBoxButton>()[1].OnClick();
		EngineHost.RunFrame();
		LevelSelectScreen start = Object.FindObjectOfType<LevelSelectScreen>();
		Assert.True(Singleton<WindowManager>.Instance.IsDialogTop(start));
		Assert.Equal(Level, start.titleText.text);
		Assert.Equal(Type.RedCoins, Singleton<ObjectivesManager>.Instance.SelectedObjective);
		Assert.False(screen.gameObject.activeSelf);
		Assert.Empty(EngineHost.Errors);
	}
}
