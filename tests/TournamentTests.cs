/*
 * Plays tournament runs end to end on the scenes TournamentScene builds and checks lives, continue
 * costs, scores, the leaderboard, rewards and the start screen. Each test calls StartGame for a
 * new save, opens the Tournament scene through ClickTournamentButton and starts a run with
 * StartRun. It then plays with PlayThrough, or by hand with Die and CollectCoins. The worked
 * numbers follow from a new save holding 12 lives, one life spent per start, five levels per run,
 * and a score equal to the coins kept.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class TournamentTests {
	/// <summary>
	/// The five levels of a run in ordinal order, compared against the played order once that is
	/// sorted.
	/// </summary>
	static readonly string[] TournamentLevels = { "CloudHopper", "EasySpeed", "HeadScratcher", "KnightmareTraining", "SkyHigh" };

	static TournamentManager Tournament { get { return Singleton<TournamentManager>.Instance; } }
	static InventoryManager Inventory { get { return Singleton<InventoryManager>.Instance; } }

	static TournamentStartDialog StartDialog() {
		return Object.FindObjectOfType(typeof(TournamentStartDialog)) as TournamentStartDialog;
	}

	/// <summary>
	/// Accepts the start dialog's first button, then waits for the level GameProgression names as
	/// current.
	/// </summary>
	static void StartRun() {
		StartDialog().Accept(0);
		TournamentScene.WaitForLoad(Singleton<GameProgression>.Instance.GetCurrentLevel());
	}

	// Plays the run to its end as each level's LevelEnd does, collecting coins in every level and
	// recording the levels in the order played.
	static List<string> PlayThrough(int coinsPerLevel) {
		List<string> order = new List<string>();
		order.Add(Application.loadedLevelName);
		// After the last level, PlayNextLevel ends the tournament, so the loop waits for no load;
		// the two frames afterwards let the end dialogs appear.
		while (Tournament.TournamentActive) {
			TournamentScene.CollectCoins(coinsPerLevel);
			Tournament.PlayNextLevel();
			if (Tournament.TournamentActive) {
				TournamentScene.WaitForLoad(Singleton<GameProgression>.Instance.GetCurrentLevel());
				order.Add(Application.loadedLevelName);
			}
		}
		EngineHost.RunFrames(2);
		return order;
	}

	[Fact]
	public void StartShowsRulesOnceSpendsALifeAndPlaysTheDaysOrder() {
		TournamentScene.StartGame();
		// Signing out before the screen opens makes the start dialog show the sign-in warning and
		// hide the leaderboard. The first visit also shows the rules box, and the next reward
		// costs 1,000.
		PlatformSignIn.SignOut();
		TournamentScene.ClickTournamentButton();
		EngineHost.RunFrames(3);

		Assert.Equal("TournamentDescription", TournamentScene.Top<UIConfirmationBox>().descriptionLabel.text);
		TournamentStartDialog start = StartDialog();
		Assert.Equal("TournamentSignInWarningGooglePlus", start.warningLabel.text);
		Assert.False(start.leaderboardObject.activeSelf);
		Assert.Equal("1,000", start.nextRewardCost.text);

		// Starting spends one of the twelve lives, leaving 11; with no coins the run still visits
		// each of the five levels once.
		StartRun();
		Assert.True(Tournament.TournamentActive);
		Assert.Equal(11, Inventory.GetTournamentLives());
		List<string> order = PlayThrough(0);
		Assert.Equal(TournamentLevels, order.OrderBy(level => level, System.StringComparer.Ordinal).ToArray());

		// Back on the tournament screen: no rules again, and the same order for the day.
		TournamentScene.ClickTournamentButton();
		EngineHost.RunFrames(3);
		Assert.Null(TournamentScene.Top<UIConfirmationBox>());
		StartRun();
		Assert.Equal(order, PlayThrough(0));
		Assert.Empty(EngineHost.Errors);
	}

	[Fact]
	public void EachDeathOffersAContinueCostingMoreAndLivesCanBeBought() {
		TournamentScene.StartGame();
		TournamentScene.ClickTournamentButton();
		StartRun();
		// Score trace: the 100 coins of the first level are kept, the 40 of the failed attempt are
		// dropped, and 30 on the last attempt count, so the end score is 130.
		TournamentScene.CollectCoins(100);
		Tournament.PlayNextLevel();
		TournamentScene.WaitForLoad(Singleton<GameProgression>.Instance.GetCurrentLevel());
		string level = Application.loadedLevelName;

		// A continue replays the level: the coins of the attempt are dropped, the first level's kept.
		TournamentScene.CollectCoins(40);
		TournamentScene.Die();
		TournamentContinueDialog offer = TournamentScene.Top<TournamentContinueDialog>();
		// The first continue costs 1 life with the game frozen at timeScale 0; accepting reloads
		// the same level and leaves 11 - 1 = 10.
		Assert.Equal("1", offer.cost.text);
		Assert.Equal(0f, Time.timeScale);
		offer.Accept(0);
		TournamentScene.WaitForLoad(level);
		Assert.Equal(10, Inventory.GetTournamentLives());
		Assert.True(Tournament.TournamentActive);

		// Second death: 2 lives, but only 1 left; the lives shop opens and buying continues the run.
		Inventory.SpendTournamentLives(9);
		// Lives: 10 - 9 = 1, below the cost of 2, so accepting opens the shop. Its one product
		// gives +3 for 200 notes, making 4 lives and an empty wallet; closing it spends the 2 for
		// the continue, leaving 2.
		Inventory.AddNotes(200);
		TournamentScene.Die();
		offer = TournamentScene.Top<TournamentContinueDialog>();
		Assert.Equal("2", offer.cost.text);
		offer.Accept(0);
		EngineHost.RunFrames(2);
		TournamentLivesDialog shop = TournamentScene.Top<TournamentLivesDialog>();
		Assert.Equal("+3", shop.GetComponentInChildren<TournamentLivesButton>().amountLabel.text);
		Assert.Equal("200", shop.GetComponentInChildren<TournamentLivesButton>().priceLabel.text);
		shop.Accept(0);
		Assert.Equal(4, Inventory.GetTournamentLives());
		Assert.Equal(0, Inventory.GetWallet());
		shop.Cancel();
		TournamentScene.WaitForLoad(level);
		Assert.Equal(2, Inventory.GetTournamentLives());

		// Third death: refusing ends the tournament, scoring the first level and this attempt.
		TournamentScene.CollectCoins(30);
		TournamentScene.Die();
		offer = TournamentScene.Top<TournamentContinueDialog>();
		Assert.Equal("3", offer.cost.text);
		// Button 2 refuses the cost-3 continue: the run ends, 130 is shown and posted to the
		// leaderboard, and the 2 lives are untouched.
		offer.Accept(2);
		EngineHost.RunFrames(2);
		Assert.False(Tournament.TournamentActive);
		Assert.Equal("130", TournamentScene.Top<TournamentCompleteDialog>().GetComponentInChildren<ShowTournamentScore>().tournamentScoreLabel.text);
		Assert.Equal(new List<int> { 130 }, PlatformLeaderboard.GetScores(TournamentManager.GetLeaderboardID()));
		Assert.Equal(2, Inventory.GetTournamentLives());
		Assert.Empty(EngineHost.Errors);
	}

	[Fact]
	public void EndSubmitsTheScoreSavesTheHighScoreAndAwardsTheItem() {
		TournamentScene.StartGame();
		TournamentScene.ClickTournamentButton();
		StartRun();
		// 240 coins in each of five levels score 1,200, which is posted, kept as the high score
		// and flagged as a new record.
		PlayThrough(240);

		Assert.Equal(new List<int> { 1200 }, PlatformLeaderboard.GetScores(TournamentManager.GetLeaderboardID()));
		Assert.Equal(1200, Inventory.GetTournamentHighScore());
		TournamentCompleteDialog complete = Object.FindObjectOfType(typeof(TournamentCompleteDialog)) as TournamentCompleteDialog;
		ShowTournamentScore score = complete.GetComponentInChildren<ShowTournamentScore>();
		Assert.Equal("1,200", score.tournamentScoreLabel.text);
		Assert.True(score.newRecord.activeSelf);

		// The reward dialog is on top: helm_champion (1000) is won, trail_champion (2500) is next.
		Assert.True(Inventory.GetOwned("helm_champion"));
		Assert.False(Inventory.GetOwned("trail_champion"));
		UIConfirmationBoxWithSprite reward = TournamentScene.Top<UIConfirmationBoxWithSprite>();
		Assert.Equal("armory_helm_champion", reward.armorySprite.spriteName);
		// Button 1 equips the won helm; the complete dialog then names the next price, 2,500.
		reward.Accept(1);
		EngineHost.RunFrames(2);
		Assert.True(Inventory.GetEquipped("helm_champion"));
		Assert.Equal("2,500", complete.nextRewardCost.text);
		Assert.Empty(EngineHost.Errors);
	}

	[Fact]
	public void QuittingFromPauseEndsTheRunAndTheNextStartsFresh() {
		TournamentScene.StartGame();
		TournamentScene.ClickTournamentButton();
		StartRun();
		string first = Application.loadedLevelName;
		// The first death's continue costs 1; after it the run moves on to a second level before
		// pausing.
		TournamentScene.Die();
		TournamentScene.Top<TournamentContinueDialog>().Accept(0);
		TournamentScene.WaitForLoad(first);
		Tournament.PlayNextLevel();
		TournamentScene.WaitForLoad(Singleton<GameProgression>.Instance.GetCurrentLevel());

		Singleton<GameFlowController>.Instance.Pause();
		PauseScreen pause = TournamentScene.Top<PauseScreen>();
		// The pause screen hides Restart during a tournament. Button 2 quits to the Tournament
		// scene, ends the run and restores timeScale 1.
		Assert.False(pause.restartButton.activeSelf);
		pause.Accept(2);
		TournamentScene.WaitForLoad("Tournament");
		Assert.False(Tournament.TournamentActive);
		Assert.Equal(1f, Time.timeScale);

		// A new run starts on the same first level, and its first continue costs 1 again, so the
		// cost does not carry over from the quit run.
		StartRun();
		Assert.Equal(first, Application.loadedLevelName);
		TournamentScene.Die();
		Assert.Equal("1", TournamentScene.Top<TournamentContinueDialog>().cost.text);
		Assert.Empty(EngineHost.Errors);
	}

	[Fact]
	public void TheTournamentScreenShowsLivesScoresAndRank() {
		TournamentScene.StartGame();
		// Two other players at 5,000 and 800 frame the rank check: after a 1,000 run the player
		// ranks 2.
		PlatformLeaderboard.AddOtherPlayer(TournamentManager.GetLeaderboardID(), 5000);
		PlatformLeaderboard.AddOtherPlayer(TournamentManager.GetLeaderboardID(), 800);
		TournamentScene.ClickTournamentButton();
		// A new save shows 12 lives, "--" for the last score and 0 for the best.
		Assert.Equal("12", TournamentScene.Label("Lives"));
		Assert.Equal("--", TournamentScene.Label("LastScore"));
		Assert.Equal("0", TournamentScene.Label("BestScore"));

		StartRun();
		PlayThrough(200);
		// 200 coins on five levels make 1,000 and earn the first reward. Button 2 of the complete
		// dialog leads back to the Tournament scene, where the last score reads "--" again and
		// lives show 11.
		TournamentScene.Top<UIConfirmationBoxWithSprite>().Accept(0);
		EngineHost.RunFrames(2);
		TournamentScene.Top<TournamentCompleteDialog>().Accept(2);
		TournamentScene.WaitForLoad("Tournament");
		Assert.Equal("11", TournamentScene.Label("Lives"));
		Assert.Equal("--", TournamentScene.Label("LastScore"));
		Assert.Equal("1,000", TournamentScene.Label("BestScore"));
		Assert.Equal("2", TournamentScene.Label("Rank"));

		// Signed out, the rank falls back to "--". Lives are drawn with two digits after one
		// frame: 11 - 6 = 5 as "05" and 5 - 5 = 0 as "00".
		PlatformSignIn.SignOut();
		Inventory.SpendTournamentLives(6);
		EngineHost.RunFrame();
		Assert.Equal("--", TournamentScene.Label("Rank"));
		Assert.Equal("05", TournamentScene.Label("Lives"));
		Inventory.SpendTournamentLives(5);
		EngineHost.RunFrame();
		Assert.Equal("00", TournamentScene.Label("Lives"));
		Assert.Empty(EngineHost.Errors);
	}

	[Fact]
	public void TheContinueTimerEndsTheRunButWaitsBehindTheShop() {
		TournamentScene.StartGame();
		TournamentScene.ClickTournamentButton();
		StartRun();
		// With all 11 lives spent, the cost-1 continue opens the shop. Twelve seconds, past the
		// ten-second countdown, pass with the run still active, so the timer waits while the shop
		// is up.
		Inventory.SpendTournamentLives(11);
		TournamentScene.Die();
		TournamentContinueDialog offer = TournamentScene.Top<TournamentContinueDialog>();
		offer.Accept(0);
		EngineHost.RunSeconds(12f);
		Assert.True(Tournament.TournamentActive);
		Assert.NotNull(TournamentScene.Top<TournamentLivesDialog>());

		// Closed still short of lives: nothing is spent and the countdown resumes to its end.
		TournamentScene.Top<TournamentLivesDialog>().Cancel();
		// Five seconds after the shop closes the fill is below 0.6 but the run goes on; six more
		// seconds pass the ten-second limit and the complete dialog appears.
		EngineHost.RunSeconds(5f);
		Assert.True(Tournament.TournamentActive);
		Assert.True(offer.filledSprite.fillAmount < 0.6f);
		EngineHost.RunSeconds(6f);
		Assert.False(Tournament.TournamentActive);
		Assert.NotNull(TournamentScene.Top<TournamentCompleteDialog>());
		Assert.Empty(EngineHost.Errors);
	}

	[Fact]
	public void TheLeaderboardNeedsSignInExceptOnAmazonAndStartingNeedsALife() {
		TournamentScene.StartGame();
		PlatformSignIn.SignOut();
		TournamentScene.ClickTournamentButton();
		EngineHost.RunFrames(3);
		// The rules box is accepted first. While signed out, button 1 of the start dialog shows
		// the sign-in warning and opens no leaderboard.
		TournamentScene.Top<UIConfirmationBox>().Accept(0);
		EngineHost.RunFrames(2);
		TournamentStartDialog start = StartDialog();
		start.Accept(1);
		Assert.Equal("TournamentSignInWarningGooglePlus", TournamentScene.Top<UIConfirmationBox>().descriptionLabel.text);
		Assert.Null(PlatformLeaderboard.LastShown);
		TournamentScene.Top<UIConfirmationBox>().Accept(0);
		EngineHost.RunFrames(2);
		try {
			// With the AmazonAppstore billing platform, the leaderboard opens without sign-in. The
			// finally restores GooglePlay even if an assertion throws, because the static setting
			// outlives this test.
			Unibiller.BillingPlatform = Unibill.Impl.BillingPlatform.AmazonAppstore;
			start.Accept(1);
			Assert.Equal(TournamentManager.GetLeaderboardID(), PlatformLeaderboard.LastShown);
		} finally {
			Unibiller.BillingPlatform = Unibill.Impl.BillingPlatform.GooglePlay;
		}

		// Signing in from the dialog reveals the leaderboard within a second.
		start.Accept(4);
		EngineHost.RunSeconds(1.1f);
		Assert.True(start.leaderboardObject.activeSelf);
		Assert.False(start.warningParent.activeSelf);

		// With all 12 lives spent, starting opens the lives shop instead of a run, and the scene
		// stays Tournament.
		Inventory.SpendTournamentLives(12);
		start.Accept(0);
		EngineHost.RunFrames(2);
		Assert.NotNull(TournamentScene.Top<TournamentLivesDialog>());
		Assert.False(Tournament.TournamentActive);
		Assert.Equal("Tournament", Application.loadedLevelName);
		Assert.Empty(EngineHost.Errors);
	}

	[Fact]
	public void TheHighScoreKeepsTheBestAndEveryPriceReachedIsAwardedCheapestFirst() {
		TournamentScene.StartGame();
		TournamentScene.ClickTournamentButton();
		StartRun();
		// 600 coins on five levels score 3,000, past both 1,000 and 2,500. The helm is awarded
		// first, then the trail, and with no price left the next-reward object hides.
		PlayThrough(600);
		UIConfirmationBoxWithSprite reward = TournamentScene.Top<UIConfirmationBoxWithSprite>();
		Assert.Equal("armory_helm_champion", reward.armorySprite.spriteName);
		reward.Accept(0);
		EngineHost.RunFrames(2);
		reward = TournamentScene.Top<UIConfirmationBoxWithSprite>();
		Assert.Equal("armory_trail_champion", reward.armorySprite.spriteName);
		reward.Accept(0);
		EngineHost.RunFrames(2);
		TournamentCompleteDialog complete = TournamentScene.Top<TournamentCompleteDialog>();
		Assert.False(complete.nextRewardObject.activeSelf);

		// Retry from the complete screen: a lower score keeps the best and shows no record.
		complete.Accept(0);
		TournamentScene.WaitForLoad(Singleton<GameProgression>.Instance.GetCurrentLevel());
		PlayThrough(20);
		ShowTournamentScore score = TournamentScene.Top<TournamentCompleteDialog>().GetComponentInChildren<ShowTournamentScore>();
		Assert.Equal("100", score.tournamentScoreLabel.text);
		Assert.False(score.newRecord.activeSelf);
		// The high score stays 3,000 while both scores reach the leaderboard; lives went from 12
		// to 11 to 10 over the two starts.
		Assert.Equal(3000, Inventory.GetTournamentHighScore());
		Assert.Equal(new List<int> { 3000, 100 }, PlatformLeaderboard.GetScores(TournamentManager.GetLeaderboardID()));
		// Plays count once a day, finished runs every time.
		Assert.Equal(1, Inventory.GetCount(InventoryManager.Count.TournamentPlays));
		Assert.Equal(2, Inventory.GetCount(InventoryManager.Count.TournamentFinished));
		Assert.Equal(10, Inventory.GetTournamentLives());
		Assert.Empty(EngineHost.Errors);
	}
}
