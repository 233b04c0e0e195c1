/*
 * Drives the game through whole scenes with MapScenes and EngineHost and checks what the player
 * sees. The areas covered are the title's menu and daily reward, the level-select map's lock
 * states, gates and unlock trail, and the level start screen under pad and TV focus. The prompts
 * shown on entering the map and the in-level scene buttons are covered too. Most tests begin on a
 * new save folder from Host.NewSaveFolder and register builders for the scenes they will load.
 * They move time with RunFrames, RunSeconds or RunUntil and finish by asserting that EngineHost
 * logged no errors. Checks made after Reenter or a restart show what the game keeps between
 * visits.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class TitleTests {
	[Fact]
	public void TitleSpawnsItsMenuStartsSamplingAndGrantsTheDailyRewardOncePerTerm() {
		Host.Boot();
		// Each prefab comes from MapScenes.Prefab with the one component it needs, and the title
		// scene's three spawners each get one; the copies they make are found below under the UI
		// root by Unity's "(Clone)" name suffix.
		GameObject menu = MapScenes.Prefab("Main Menu", typeof(UIMainMenu));
		GameObject logo = MapScenes.Prefab("Logo", typeof(UIPanel)), news = MapScenes.Prefab("News", typeof(UIPanel));
		Assert.True(MapScenes.StartGame(
			("Title", () => {
				MapScenes.Scene<MainMenuController>("Main Menu Controller", c => c.mainMenuPrefab = menu);
				MapScenes.Scene<LoadUIPrefab>("Logo Loader", l => l.prefab = logo);
				MapScenes.Scene<UISpawnOnStart>("News Spawner", n => n.uiPrefab = news);
			})));
		EngineHost.RunFrames(2);
		UIManager ui = Singleton<UIManager>.Instance;
		Assert.NotNull(ui.GetRoot().GetComponentInChildren<UIMainMenu>());
		Assert.NotNull(ui.GetRoot().transform.Find("Logo(Clone)"));
		Assert.NotNull(ui.GetRoot().transform.Find("News(Clone)"));
		// Reaching the title also starts quality-control sampling.
		Assert.True(Singleton<QualityControlManager>.Instance.IsSampling);

		// Three lives are spent and the remaining count noted; no dialog is showing until the
		// first level is completed.
		InventoryManager inventory = Singleton<InventoryManager>.Instance;
		inventory.SpendTournamentLives(3);
		int lives = inventory.GetTournamentLives();
		Assert.False(Singleton<WindowManager>.Instance.AnyDialogShowing());
		Singleton<GameProgression>.Instance.CompleteLevel("Get Yourself Learned Part 1", new[] { ObjectivesManager.ObjectiveType.CompleteLevel });
		EngineHost.RunFrames(3);
		// Three frames after the first level is completed, the reward has already added one life,
		// before the player answers the box that reads "x1".
		Assert.Equal(lives + 1, inventory.GetTournamentLives());
		UIDailyRewardConfirmationBox box = ui.GetRoot().GetComponentInChildren<UIDailyRewardConfirmationBox>();
		Assert.Equal("x1", box.amountLabel.text);
		// Accepting and running ten more frames adds nothing: the count stays at lives + 1 and no
		// dialog remains, so the reward is granted once.
		box.Accept(0);
		EngineHost.RunFrames(10);
		Assert.Equal(lives + 1, inventory.GetTournamentLives());
		Assert.False(Singleton<WindowManager>.Instance.AnyDialogShowing());
		Assert.Empty(EngineHost.Errors);
	}
}

public class LevelSelectTests {
	/// <summary>
	/// Reads the state of a level's own map button; passing true to MapScenes.Button instead
	/// returns the gate in front of a level.
	/// </summary>
	static LevelSelectLevelButton.ButtonState State(string level) {
		return MapScenes.Button(level).State;
	}

	[Fact]
	public void TheMapShowsEachLevelLockedOrOpenWithItsGradeAndObjectivesFromTheSave() {
		// The save folder is kept so the second half can restart on it and see what the first half
		// stored.
		string save = Host.NewSaveFolder();
		MapScenes.StartWithMap(save);
		MapScenes.GoToMap();
		Assert.Equal("LevelSelect", Application.loadedLevelName);
		// On a fresh save only the first level is open, the next two are locked, and the levels
		// behind the first gate are hidden.
		Assert.Equal(LevelSelectLevelButton.ButtonState.Open, State("Get Yourself Learned Part 1"));
		Assert.Equal(LevelSelectLevelButton.ButtonState.Locked, State("Get Yourself Learned Part 2"));
		Assert.Equal(LevelSelectLevelButton.ButtonState.Locked, State("EasySpeed"));
		Assert.Equal(LevelSelectLevelButton.ButtonState.Hidden, State("HeadScratcher"));
		Assert.Equal(LevelSelectLevelButton.ButtonState.Hidden, State("CloudHopper"));
		Assert.Empty(EngineHost.Errors);

		InventoryManager inventory = Singleton<InventoryManager>.Instance;
		// Completing with two objectives and grading A, then quitting the engine, puts this state
		// in the save folder that the restart reads back.
		Singleton<GameProgression>.Instance.CompleteLevel("Get Yourself Learned Part 1", new[] { ObjectivesManager.ObjectiveType.CompleteLevel, ObjectivesManager.ObjectiveType.Coins });
		inventory.SetLevelGrade("Get Yourself Learned Part 1", InventoryManager.LevelGrade.A);
		EngineHost.Quit();

		MapScenes.StartWithMap(save);
		MapScenes.GoToMap();
		LevelSelectLevelButton first = MapScenes.Button("Get Yourself Learned Part 1");
		// A graded level reports HasGrade with the A map sprite instead of Open, and its two quest
		// sprites read on then off. Completing the first level opens the second while EasySpeed
		// stays locked.
		Assert.Equal(LevelSelectLevelButton.ButtonState.HasGrade, first.State);
		Assert.Equal("mapGradeA", first.grade.spriteName);
		Assert.Equal(new[] { "questOn", "questOff" }, first.quests.Select(q => q.spriteName));
		Assert.Equal(LevelSelectLevelButton.ButtonState.Open, State("Get Yourself Learned Part 2"));
		Assert.Equal(LevelSelectLevelButton.ButtonState.Locked, State("EasySpeed"));
		Assert.Empty(EngineHost.Errors);
	}

	[Fact]
	public void GatesNeedTheirCrestsKnightmaresSRanksAndConstructionAndLaterWorldsStayShut() {
		MapScenes.StartWithMap(Host.NewSaveFolder());
		InventoryManager inventory = Singleton<InventoryManager>.Instance;
		// Worked count: CompleteLevel on these three levels gives three crests and EasySpeed's
		// Coins a fourth, so the gate reads "4/5". Grade A on all three is not enough for
		// KnightmareTraining.
		string[] knightmareNeeds = { "Get Yourself Learned Part 1", "Get Yourself Learned Part 2", "EasySpeed" };
		foreach (string level in knightmareNeeds) {
			Singleton<GameProgression>.Instance.CompleteLevel(level, new[] { ObjectivesManager.ObjectiveType.CompleteLevel });
			inventory.SetLevelGrade(level, InventoryManager.LevelGrade.A);
		}
		inventory.SetLevelObjectiveComplete("EasySpeed", ObjectivesManager.ObjectiveType.Coins);
		MapScenes.GoToMap();
		MapScenes.DismissPrompts();
		// While the gate is locked, HeadScratcher's own button and CloudHopper stay hidden, and
		// WorldBuilding's button is inactive.
		LevelSelectLevelButton gate = MapScenes.Button("HeadScratcher", true);
		Assert.Equal(LevelSelectLevelButton.ButtonState.Locked, gate.State);
		Assert.Equal("4/5", gate.title.text);
		Assert.Equal(LevelSelectLevelButton.ButtonState.Hidden, State("HeadScratcher"));
		Assert.Equal(LevelSelectLevelButton.ButtonState.Hidden, State("CloudHopper"));
		Assert.False(MapScenes.Button("WorldBuilding").gameObject.activeSelf);
		Assert.Equal(LevelSelectLevelButton.ButtonState.Locked, State("KnightmareTraining"));
		EngineHost.RunSeconds(1f);
		// Clicking the locked KnightmareTraining explains the S-rank rule in a confirmation box
		// and opens no level start screen.
		MapScenes.Button("KnightmareTraining").SendMessage("OnClick");
		EngineHost.RunSeconds(1f);
		Assert.Equal("UnlockWithSRank", MapScenes.Top<UIConfirmationBox>().descriptionLabel.text);
		Assert.Null(MapScenes.Top<LevelSelectScreen>());
		MapScenes.DismissPrompts();

		// A fifth crest, EasySpeed's Fairy, makes 5/5. After Reenter the same gate object reports
		// Open and HeadScratcher's button becomes Open, while KnightmareTraining still needs S
		// ranks.
		inventory.SetLevelObjectiveComplete("EasySpeed", ObjectivesManager.ObjectiveType.Fairy);
		MapScenes.Reenter();
		Assert.Equal(LevelSelectLevelButton.ButtonState.Open, gate.State);
		Assert.Equal(LevelSelectLevelButton.ButtonState.Open, State("HeadScratcher"));
		Assert.Equal(LevelSelectLevelButton.ButtonState.Locked, State("KnightmareTraining"));

		// Raising all three grades to S is what opens KnightmareTraining.
		foreach (string level in knightmareNeeds) {
			inventory.SetLevelGrade(level, InventoryManager.LevelGrade.S);
		}
		MapScenes.Reenter();
		Assert.Equal(LevelSelectLevelButton.ButtonState.Open, State("KnightmareTraining"));
		Assert.Empty(EngineHost.Errors);
	}
}

public class LevelStartTests {
	/// <summary>
	/// Used both as the level's scene name and as its key in progression and inventory calls.
	/// </summary>
	const string First = "Get Yourself Learned Part 1";

	[Fact]
	public void AnOpenLevelsButtonShowsItsObjectivesAndStartPlaysTheCutsceneThenTheLevelAfterATap() {
		// Registers a pad-driven map, the first level's intro cutscene and the level itself, so
		// choosing the first level can load both scenes in turn.
		MapScenes.StartWithMap(Host.NewSaveFolder(), ("LevelSelect", MapScenes.PadMapScene), ("TrainingGroundsIntro", MapScenes.CutsceneScene), (First, MapScenes.LevelScene));
		MapScenes.GoToMap();
		// By pad: the locked second level hands focus on to the map's menu; up returns to the first level, Jump picks it.
		Transform map = Singleton<LevelSelectManager>.Instance.CurrentWorld.transform;
		FocusableLevelButton first = map.Find("Node1").GetComponent<FocusableLevelButton>();
		Focusable menu = GameObject.Find("Map Menu").GetComponent<Focusable>();
		Assert.True(first.Focused);
		// Pushing right from Node1 skips the locked Node2: focus lands on the map menu, neither
		// node holds it, and the first level's selection marker turns off.
		MapScenes.Push("Horizontal", 1f);
		Assert.True(menu.Focused);
		Assert.False(first.Focused || map.Find("Node2").GetComponent<FocusableLevelButton>().Focused);
		Assert.False(MapScenes.Button(First).selectedObject.activeSelf);
		// Pushing up returns both focus and the selection marker to the first level.
		MapScenes.Push("Vertical", 1f);
		Assert.True(first.Focused && !menu.Focused);
		Assert.True(MapScenes.Button(First).selectedObject.activeSelf);
		// IsTV holds true only across the Jump press and the second that opens the level start
		// screen, then goes back to false.
		PlatformDevice.IsTV = true;
		MapScenes.Press("Jump");
		EngineHost.RunSeconds(1f);
		PlatformDevice.IsTV = false;
		LevelSelectScreen screen = Singleton<UIManager>.Instance.GetRoot().GetComponentInChildren<LevelSelectScreen>();
		Assert.Equal(First, screen.titleText.text);
		// The first level offers three crests, with the fourth star inactive, in the order
		// CompleteLevel, Coins, RedCoins. On a fresh save the first is selected and
		// ObjectivesManager agrees.
		Assert.Equal(new[] { true, true, true, false }, screen.stars.Select(s => s.gameObject.activeSelf));
		Assert.Equal(new[] { ObjectivesManager.ObjectiveType.CompleteLevel, ObjectivesManager.ObjectiveType.Coins, ObjectivesManager.ObjectiveType.RedCoins }, screen.stars.Take(3).Select(s => s.Objective));
		Assert.True(screen.stars[0].selectedIndicator.activeSelf);
		Assert.Equal(ObjectivesManager.ObjectiveType.CompleteLevel, Singleton<ObjectivesManager>.Instance.SelectedObjective);

		// On a TV the selected crest holds focus; the next one stays locked until the level is beaten, and Jump accepts.
		LevelSelectFocusOnLevelStart crest = screen.stars[0].GetComponent<LevelSelectFocusOnLevelStart>();
		Assert.True(crest.Focused);
		MapScenes.Push("Horizontal", 1f);
		Assert.True(crest.Focused && !screen.stars[1].GetComponent<Focusable>().Focused);
		MapScenes.Press("Jump");
		// The intro cutscene scene loads first, then the level, each waited for up to 300 frames.
		Assert.True(EngineHost.RunUntil(() => Application.loadedLevelName == "TrainingGroundsIntro", 300));
		Assert.True(EngineHost.RunUntil(() => Application.loadedLevelName == First, 300));
		EngineHost.RunSeconds(1f);
		GameProgression progression = Singleton<GameProgression>.Instance;
		// In the level the load is still in progress: the Level Ready overlay is up, the loading
		// label names the level, and the HUD stays hidden until a tap.
		Assert.True(progression.LoadInProgress());
		GameObject root = Singleton<UIManager>.Instance.GetRoot();
		Assert.NotNull(root.transform.Find("Level Ready(Clone)"));
		Assert.Equal(First, root.transform.Find("Level Loading(Clone)").GetComponent<UILabel>().text);
		Assert.False(Singleton<HUDManager>.Instance.hudRoot.activeSelf);

		// A one-frame press of mouse 0 is the tap that ends the load. After it the game runs, the
		// overlay is gone, the HUD is on, the world's music plays and no level is left pending.
		Input.Set("mouse 0", true);
		EngineHost.RunFrame();
		Input.Set("mouse 0", false);
		Assert.True(EngineHost.RunUntil(() => !progression.LoadInProgress(), 300));
		EngineHost.RunFrame();
		Assert.True(progression.IsGameRunning());
		Assert.Null(root.transform.Find("Level Ready(Clone)"));
		Assert.True(Singleton<HUDManager>.Instance.hudRoot.activeSelf);
		AudioSource music = Singleton<MusicController>.Instance.GetComponent<AudioSource>();
		Assert.Equal("World 1 Music", music.clip.name);
		Assert.True(music.isPlaying);
		Assert.False(progression.HasPendingLevel);
		Assert.Empty(EngineHost.Errors);
	}

	[Fact]
	public void ALockedLevelShowsWhyAndOnePastTheLastFreeLevelOffersTheUnlockNeitherStarts() {
		// Clicking the locked second level gives the previous-chapter reason in a confirmation
		// box, which is accepted before going on.
		MapScenes.StartWithMap(Host.NewSaveFolder());
		MapScenes.GoToMap();
		MapScenes.Button("Get Yourself Learned Part 2").SendMessage("OnClick");
		EngineHost.RunSeconds(1f);
		UIConfirmationBox box = MapScenes.Top<UIConfirmationBox>();
		Assert.Equal("UnlockPrevChapter", box.descriptionLabel.text);
		Assert.Equal("LevelLockedTitle", box.titleLabel.text);
		box.Accept(0);
		EngineHost.RunFrame();

		// A campaign's config moves the last free level, so EasySpeed comes after it.
		Singleton<ConfigManager>.Instance.RegisterConfigOverride("{\"progression\": {\"lastFreeLevel\": \"Get Yourself Learned Part 2\"}}");
		// One frame after the override, clicking EasySpeed, now past the last free level, offers
		// the full-game unlock screen instead of a start screen, and nothing loads.
		EngineHost.RunFrame();
		MapScenes.Button("EasySpeed").SendMessage("OnClick");
		EngineHost.RunSeconds(1f);
		Assert.NotNull(MapScenes.Top<UIUnlockFullGameScreen>());
		Assert.Null(MapScenes.Top<LevelSelectScreen>());
		Assert.Equal("LevelSelect", Application.loadedLevelName);
		Assert.False(Singleton<GameProgression>.Instance.LoadInProgress());
		Assert.Empty(EngineHost.Errors);
	}

	[Fact]
	public void TheStartScreenSelectsTheFirstUnfinishedObjectiveShowsGradeAndHatAndABeatenLevelSkipsItsCutscene() {
		MapScenes.StartWithMap(Host.NewSaveFolder(), (First, MapScenes.LevelScene));
		// Grade S and the CompleteLevel, Coins and GotSecret objectives are saved before the map
		// opens.
		Singleton<GameProgression>.Instance.CompleteLevel(First, new[] { ObjectivesManager.ObjectiveType.CompleteLevel, ObjectivesManager.ObjectiveType.Coins, ObjectivesManager.ObjectiveType.GotSecret });
		Singleton<InventoryManager>.Instance.SetLevelGrade(First, InventoryManager.LevelGrade.S);
		MapScenes.GoToMap();
		MapScenes.DismissPrompts();
		UIManager ui = Singleton<UIManager>.Instance;
		// Asked for CompleteLevel with false, the screen picks the first unfinished crest.
		// CompleteLevel and Coins are done, so the third, RedCoins, is selected; the S grade icon
		// shows, and GotSecret shows the found hat.
		ui.ShowLevelStart(First, false, ObjectivesManager.ObjectiveType.CompleteLevel);
		LevelSelectScreen screen = MapScenes.Top<LevelSelectScreen>();
		Assert.Equal(new[] { false, false, true }, screen.stars.Take(3).Select(s => s.selectedIndicator.activeSelf));
		Assert.Equal(ObjectivesManager.ObjectiveType.RedCoins, Singleton<ObjectivesManager>.Instance.SelectedObjective);
		Assert.Equal("gradeS", screen.levelGradeIcon.spriteName);
		Assert.True(screen.foundHat.activeSelf);
		// With true, the asked-for Coins crest is selected even though it is already done, and the
		// same screen object updates in place.
		ui.ShowLevelStart(First, true, ObjectivesManager.ObjectiveType.Coins);
		Assert.Equal(new[] { false, true, false }, screen.stars.Take(3).Select(s => s.selectedIndicator.activeSelf));
		Assert.Equal(ObjectivesManager.ObjectiveType.Coins, Singleton<ObjectivesManager>.Instance.SelectedObjective);

		// Accepting goes straight to the level, which records LevelSelect as the previous level.
		screen.Accept(0);
		Assert.True(EngineHost.RunUntil(() => Application.loadedLevelName == First, 300));
		Assert.Equal("LevelSelect", Singleton<GameProgression>.Instance.GetPreviousLevel());
		Assert.Empty(EngineHost.Errors);
	}

	[Fact]
	public void ALevelButtonFocusedByDefaultTakesFocusAndSelectionWhenTheMapLoads() {
		// focusedByDefault is set inside the map's scene builder, after PadMapScene has made the
		// node. With the first level completed, the flagged Node1 takes focus and shows its
		// selection marker while Node2 does not.
		MapScenes.StartWithMap(Host.NewSaveFolder(), ("LevelSelect", () => {
			MapScenes.PadMapScene();
			GameObject.Find("Node1").GetComponent<FocusableLevelButton>().focusedByDefault = true;
		}));
		Singleton<GameProgression>.Instance.CompleteLevel(First, new[] { ObjectivesManager.ObjectiveType.CompleteLevel });
		MapScenes.GoToMap();
		Transform map = Singleton<LevelSelectManager>.Instance.CurrentWorld.transform;
		Assert.True(map.Find("Node1").GetComponent<FocusableLevelButton>().Focused);
		Assert.False(map.Find("Node2").GetComponent<FocusableLevelButton>().Focused);
		Assert.True(MapScenes.Button(First).selectedObject.activeSelf);
		Assert.Empty(EngineHost.Errors);
	}
}

public class MapPromptTests {
	[Fact]
	public void EnteringTheMapShowsOnePromptAtATimeMailThenDailyRewardThenEarnedNotes() {
		// Signed in on an earlier start: no sign-in prompt before the second level.
		PlatformSignIn.SignIn(true);
		MapScenes.StartWithMap(Host.NewSaveFolder());
		InventoryManager inventory = Singleton<InventoryManager>.Instance;
		// Five lives are spent and the first level completed before the first visit to the map.
		inventory.SpendTournamentLives(5);
		Singleton<GameProgression>.Instance.CompleteLevel("Get Yourself Learned Part 1", new[] { ObjectivesManager.ObjectiveType.CompleteLevel });
		MapScenes.GoToMap();
		// On the first visit the welcome mail comes up, its event flag is set, and the daily
		// reward waits. After the mail is accepted, no other prompt follows on this visit.
		EmailDialogBox mail = MapScenes.Top<EmailDialogBox>();
		Assert.Equal("EmailWelcomeSubject", mail.subjectLabel.text);
		Assert.True(inventory.GetEvent(InventoryManager.SpecialEvents.EMAIL_WELCOME));
		Assert.Null(MapScenes.Top<UIDailyRewardConfirmationBox>());
		mail.Accept(0);
		EngineHost.RunSeconds(3f);
		Assert.False(Singleton<WindowManager>.Instance.AnyDialogShowing());

		int lives = inventory.GetTournamentLives();
		// The next visit skips the mail and shows the daily reward, which has already added one
		// life while its box is open.
		MapScenes.Reenter();
		Assert.Null(MapScenes.Top<EmailDialogBox>());
		UIDailyRewardConfirmationBox daily = MapScenes.Top<UIDailyRewardConfirmationBox>();
		Assert.Equal("DailyReward", daily.titleLabel.text);
		Assert.Equal(lives + 1, inventory.GetTournamentLives());
		daily.Accept(0);

		int notes = inventory.GetWallet();
		// Offer-wall points are collected within three seconds while on the map. The earned-coins
		// box reads x250, the wallet grows by 250 and the wall drops to zero; accepting the box
		// adds nothing more.
		PlatformOfferWall.AddPoints(250);
		EngineHost.RunSeconds(3f);
		UIEarnedCoinsConfirmationBox coins = MapScenes.Top<UIEarnedCoinsConfirmationBox>();
		Assert.Equal("x250", coins.amountLabel.text);
		Assert.Equal(notes + 250, inventory.GetWallet());
		Assert.Equal(0, PlatformOfferWall.Points);
		coins.Accept(0);
		EngineHost.RunSeconds(3f);
		Assert.False(Singleton<WindowManager>.Instance.AnyDialogShowing());
		Assert.Equal(notes + 250, inventory.GetWallet());
		Assert.Empty(EngineHost.Errors);
	}

	[Fact]
	public void PromptsComeInPriorityOrderOnePerVisitAndAQuestTierPaysOnce() {
		MapScenes.StartWithMap(Host.NewSaveFolder());
		// With every level unlocked, each visit shows one prompt, highest first: the rate-us
		// request, then the welcome mail, then a reward titled Reward that has paid five lives by
		// the time it shows.
		Singleton<GameProgression>.Instance.UnlockAllLevels();
		InventoryManager inventory = Singleton<InventoryManager>.Instance;
		int lives = inventory.GetTournamentLives();
		MapScenes.GoToMap();
		Assert.Equal("RateUs", MapScenes.Top<UIConfirmationBox>().descriptionLabel.text);
		MapScenes.DismissPrompts();
		MapScenes.Reenter();
		Assert.Equal("EmailWelcomeSubject", MapScenes.Top<EmailDialogBox>().subjectLabel.text);
		MapScenes.DismissPrompts();
		MapScenes.Reenter();
		Assert.Equal("Reward", MapScenes.Top<UIDailyRewardConfirmationBox>().titleLabel.text);
		Assert.Equal(lives + 5, inventory.GetTournamentLives());
		MapScenes.DismissPrompts();
		EngineHost.RunFrame();
		Assert.False(Singleton<WindowManager>.Instance.AnyDialogShowing());
		// A fourth visit shows nothing and pays nothing again, so the tier is paid once.
		MapScenes.Reenter();
		Assert.False(Singleton<WindowManager>.Instance.AnyDialogShowing());
		Assert.Equal(lives + 5, inventory.GetTournamentLives());
		Assert.Empty(EngineHost.Errors);
	}

	[Fact]
	public void AMailWithAnAttachmentShowsItsPictureAndOneWithoutHidesIt() {
		// FOUND_A_HAT is set before the first visit, yet the welcome mail still comes first,
		// without an attachment. The hat mail follows on the next visit with its picture shown.
		PlatformSignIn.SignIn(true);
		MapScenes.StartWithMap(Host.NewSaveFolder());
		Singleton<InventoryManager>.Instance.SetEvent(InventoryManager.SpecialEvents.FOUND_A_HAT, true);
		Singleton<GameProgression>.Instance.CompleteLevel("Get Yourself Learned Part 1", new[] { ObjectivesManager.ObjectiveType.CompleteLevel });
		MapScenes.GoToMap();
		EmailDialogBox mail = MapScenes.Top<EmailDialogBox>();
		Assert.Equal("EmailWelcomeSubject", mail.subjectLabel.text);
		Assert.False(mail.attachmentGameObject.activeSelf);
		MapScenes.DismissPrompts();
		MapScenes.Reenter();
		mail = MapScenes.Top<EmailDialogBox>();
		Assert.Equal("EmailHatSubject", mail.subjectLabel.text);
		Assert.True(mail.attachmentGameObject.activeSelf);
		Assert.Equal("emailAttachmentHat", mail.attachmentTexture.mainTexture.name);
		Assert.Empty(EngineHost.Errors);
	}
}

public class MapUnlockTests {
	[Fact]
	public void ALevelUnlockedSinceTheLastVisitGrowsTheTrailAndOpensItsGateOnce() {
		MapScenes.StartWithMap(Host.NewSaveFolder());
		// The trail sound is a new clip swapped in after the map has run for two seconds, so an
		// AudioSource holding it later shows the unlock played it.
		AudioClip trailSound = new AudioClip { name = "Trail", length = 0.5f };
		MapScenes.GoToMap();
		LevelSelectWorld world = Singleton<LevelSelectManager>.Instance.CurrentWorld;
		EngineHost.RunSeconds(2f);
		world.unlockTrailSFX.clips = new[] { trailSound };
		// With no progress the trail has no points and the gate counts 0/5.
		Assert.Empty(world.trailOverlay.Points);
		LevelSelectLevelButtonGate gate = (LevelSelectLevelButtonGate)MapScenes.Button("HeadScratcher", true);
		Assert.Equal(LevelSelectLevelButton.ButtonState.Locked, gate.State);
		Assert.Equal("0/5", gate.title.text);

		GameProgression progression = Singleton<GameProgression>.Instance;
		// Crests: three on the first level, two on the second and one on EasySpeed make six, past
		// the gate's five.
		progression.CompleteLevel("Get Yourself Learned Part 1", new[] { ObjectivesManager.ObjectiveType.CompleteLevel, ObjectivesManager.ObjectiveType.Coins, ObjectivesManager.ObjectiveType.RedCoins });
		progression.CompleteLevel("Get Yourself Learned Part 2", new[] { ObjectivesManager.ObjectiveType.CompleteLevel, ObjectivesManager.ObjectiveType.Coins });
		progression.CompleteLevel("EasySpeed", new[] { ObjectivesManager.ObjectiveType.CompleteLevel });
		List<int> trail = new List<int>();
		MapScenes.Reenter();
		// After Reenter the gate reports Open at once, while its hideOnAnimate object is already
		// inactive.
		Assert.Equal(LevelSelectLevelButton.ButtonState.Open, gate.State);
		Assert.False(gate.hideOnAnimate.activeSelf);
		// For 90 frames any prompt is closed and the trail's point count recorded. The count
		// passes through a value between 21 and 29 and ends at 30; meanwhile the unlock sound
		// plays through AudioManager, the gate's explode effect is spawned and HeadScratcher
		// opens.
		for (int i = 0; i < 90; i++) {
			MapScenes.DismissPrompts();
			EngineHost.RunFrame();
			trail.Add(world.trailOverlay.Points.Length);
		}
		Assert.Contains(trail, n => n > 20 && n < 30);
		Assert.Equal(30, trail.Last());
		Assert.Contains(Singleton<AudioManager>.Instance.GetComponentsInChildren<AudioSource>(), s => s.clip == trailSound);
		Assert.NotNull(gate.animateOpen.transform.Find("explodeFX(Clone)"));
		Assert.Equal(LevelSelectLevelButton.ButtonState.Open, MapScenes.Button("HeadScratcher").State);

		EngineHost.RunSeconds(1f);
		trail.Clear();
		// A second visit with no new unlock shows the full 30-point trail on every frame, hides
		// the gate, and leaves exactly one explode effect, so the animation ran once.
		MapScenes.Reenter();
		for (int i = 0; i < 90; i++) {
			MapScenes.DismissPrompts();
			EngineHost.RunFrame();
			trail.Add(world.trailOverlay.Points.Length);
		}
		Assert.All(trail, n => Assert.Equal(30, n));
		Assert.False(gate.gameObject.activeSelf);
		Assert.Single(gate.animateOpen.GetComponentsInChildren<Transform>(true), t => t.name == "explodeFX(Clone)");
		Assert.Empty(EngineHost.Errors);
	}
}

public class SceneButtonTests {
	const string First = "Get Yourself Learned Part 1", Second = "Get Yourself Learned Part 2";

	static void Click(string button) {
		EngineHost.RunSeconds(0.5f);
		GameObject.Find(button).SendMessage("OnClick");
	}

	/// <summary>
	/// Waits up to 300 frames for the scene and half a second more, then taps once and waits for
	/// the load to end, since a level stays loading until that tap.
	/// </summary>
	static void WaitForLevel(string level) {
		Assert.True(EngineHost.RunUntil(() => Application.loadedLevelName == level, 300));
		EngineHost.RunSeconds(0.5f);
		MapScenes.Tap();
		Assert.True(EngineHost.RunUntil(() => !Singleton<GameProgression>.Instance.LoadInProgress(), 300));
	}

	[Fact]
	public void SceneButtonsGoToTheMapTheNextLevelAndThePreviousOne() {
		// Every level scene gets the same three buttons: Next, Back, and Map, the last set to the
		// LevelSelect named level. The title's Play button names the first level.
		System.Action level = () => {
			MapScenes.LevelScene();
			MapScenes.Button<GoToNextLevelButton>("Next");
			MapScenes.Button<GoToPreviousLevelButton>("Back");
			MapScenes.Button<GoToLevelButton>("Map", b => b.namedLevel = GoToLevelButton.NamedLevel.LevelSelect);
		};
		MapScenes.StartWithMap(Host.NewSaveFolder(), (First, level), (Second, level),
			("Title", () => MapScenes.Button<GoToLevelButton>("Play", b => b.levelName = First)));
		GameProgression progression = Singleton<GameProgression>.Instance;
		Click("Play");
		WaitForLevel(First);
		Assert.Equal(First, progression.GetCurrentLevel());

		// Next follows the completed first level to the second, which remembers the first as
		// previous; Back reverses this.
		progression.CompleteCurrentLevel(new[] { ObjectivesManager.ObjectiveType.CompleteLevel });
		Click("Next");
		WaitForLevel(Second);
		Assert.Equal(First, progression.GetPreviousLevel());

		Click("Back");
		WaitForLevel(First);
		Assert.Equal(Second, progression.GetPreviousLevel());

		// Map is done once the current level is LevelSelect and no load runs. The map's UI root is
		// active and the second level, opened by beating the first, is Open.
		Click("Map");
		Assert.True(EngineHost.RunUntil(() => progression.GetCurrentLevel() == "LevelSelect" && !progression.LoadInProgress(), 300));
		Assert.Equal("LevelSelect", Application.loadedLevelName);
		Assert.True(Singleton<LevelSelectManager>.Instance.UIRoot.activeSelf);
		Assert.Equal(LevelSelectLevelButton.ButtonState.Open, MapScenes.Button(Second).State);
		Assert.Empty(EngineHost.Errors);
	}

	[Fact]
	public void NextAfterTheLastFreeLevelGoesToTheMapWithoutTheFullGame() {
		System.Action level = () => {
			MapScenes.LevelScene();
			MapScenes.Button<GoToNextLevelButton>("Next");
		};
		MapScenes.StartWithMap(Host.NewSaveFolder(), ("HeadScratcher", level), ("CloudHopper", level),
			("Title", () => MapScenes.Button<GoToLevelButton>("Play", b => b.levelName = "HeadScratcher")));
		GameProgression progression = Singleton<GameProgression>.Instance;
		// Five crests open HeadScratcher's gate.
		progression.CompleteLevel(First, new[] { ObjectivesManager.ObjectiveType.CompleteLevel, ObjectivesManager.ObjectiveType.Coins, ObjectivesManager.ObjectiveType.RedCoins });
		progression.CompleteLevel(Second, new[] { ObjectivesManager.ObjectiveType.CompleteLevel });
		progression.CompleteLevel("EasySpeed", new[] { ObjectivesManager.ObjectiveType.CompleteLevel });
		// 3 + 1 + 1 = 5 crests leave HeadScratcher unlocked, so the title's Play can start it.
		Assert.False(Singleton<MasterOfUnlocking>.Instance.GetLocked("HeadScratcher"));
		Click("Play");
		WaitForLevel("HeadScratcher");
		progression.CompleteCurrentLevel(new[] { ObjectivesManager.ObjectiveType.CompleteLevel });
		// Next after completing HeadScratcher goes to LevelSelect rather than CloudHopper, which
		// stays locked.
		Click("Next");
		Assert.True(EngineHost.RunUntil(() => progression.GetCurrentLevel() == "LevelSelect" && !progression.LoadInProgress(), 300));
		Assert.Equal("LevelSelect", Application.loadedLevelName);
		Assert.True(Singleton<MasterOfUnlocking>.Instance.GetLocked("CloudHopper"));
		Assert.Empty(EngineHost.Errors);
	}
}
