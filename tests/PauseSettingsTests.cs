/*
 * Runs the game's menus through the engine host: pausing and resuming a level, restarting and
 * quitting from the pause screen, settings toggles kept in the save, the device language choosing
 * text and fonts, controller key capture, and which sounds and music play. PlayLevel starts a game
 * and registers a builder that puts a camera, game flow, checkpoints and a HUD into the first
 * level's scene, then loads that level and taps into play. The other helpers build dialogs and
 * buttons by hand. UIScene.Click, Press and Playing stand in for the player's input and the audio
 * heard.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>Pause, settings, language, controller set-up and sound.</summary>
public class PauseSettingsTests {
	/// <summary>
	/// The same name keys the registered scene, GoToLevel and the pause screen's Setup call.
	/// </summary>
	const string Level = "Get Yourself Learned Part 1";

	/// <summary>
	/// Hands the two HUD buttons created inside the scene builder back to the test.
	/// </summary>
	class Hud {
		public GameObject pauseButton, restartButton;
	}

	/// <summary>
	/// The game started, then the first level loaded and tapped into play; the level scene holds the
	/// camera and the HUD with its pause button, restart button and pause screen prefab.
	/// </summary>
	static Hud PlayLevel(string save = null) {
		// A null save gets a fresh folder, while passing one lets a test reopen the same save
		// later.
		Assert.True(Host.StartGame(save ?? Host.NewSaveFolder()));
		UIScene.SetUp();
		MusicController music = Singleton<MusicController>.Instance;
		// Named clips let UIScene.Playing tell menu music from level music.
		music.menuMusic = new AudioClip { name = "menu" };
		music.world1Music = new AudioClip { name = "world1" };
		Hud hud = new Hud();
		// The builder runs only when the level scene loads, so hud's fields stay null until the
		// load below has happened.
		EngineHost.RegisterScene(Level, () => {
			GameObject camera = new GameObject("Main Camera");
			camera.tag = "MainCamera";
			camera.AddComponent<Camera>();
			camera.AddComponent<AudioListener>();
			new GameObject("Game Flow Controller").AddComponent<GameFlowController>();
			new GameObject("Checkpoints").AddComponent<CheckpointRegistry>();
			HUDManager manager = new GameObject("HUD").AddComponent<HUDManager>();
			manager.pauseParams = manager.gameObject.AddComponent<PauseParams>();
			hud.pauseButton = manager.pauseParams.pauseButton = Host.Child(manager.gameObject, "Pause");
			hud.pauseButton.AddComponent<BoxCollider>();
			hud.pauseButton.AddComponent<PauseButton>();
			hud.restartButton = manager.pauseParams.restartButton = Host.Child(manager.gameObject, "Restart");
			hud.restartButton.AddComponent<BoxCollider>();
			hud.restartButton.AddComponent<RestartPauseButton>();
			manager.pauseScreenPrefab = PausePrefab().gameObject;
		});
		// Waits for the start-up load before asking for the level; this wait is not asserted.
		EngineHost.RunUntil(() => !Singleton<GameProgression>.Instance.LoadInProgress(), 300);
		Singleton<GameProgression>.Instance.GoToLevel(Level);
		Assert.True(EngineHost.RunUntil(() => Application.loadedLevelName == Level, 300));
		EngineHost.RunSeconds(1f);
		// A tap on the loaded level starts play, and IsGameRunning confirms it a second later.
		UIScene.Press("mouse 0");
		EngineHost.RunSeconds(1f);
		Assert.True(Singleton<GameProgression>.Instance.IsGameRunning());
		return hud;
	}

	/// <summary>
	/// Builds a pause screen with title, objective label and icon, plus Resume, Restart and Quit
	/// buttons, each bound to the screen with its own index.
	/// </summary>
	static PauseScreen PausePrefab() {
		PauseScreen screen = UIScene.Dialog<PauseScreen>("PauseScreen");
		screen.titleLabel = UIScene.Add<UILabel>(screen.gameObject, "Title");
		screen.objectiveLabel = UIScene.Add<UILabel>(screen.gameObject, "Objective");
		screen.objectiveIcon = UIScene.Add<UISprite>(screen.gameObject, "Icon");
		UIScene.Button(screen.gameObject, "Resume", screen, 0);
		screen.restartButton = UIScene.Button(screen.gameObject, "Restart", screen, 1);
		UIScene.Button(screen.gameObject, "Quit", screen, 2);
		return screen;
	}

	/// <summary>
	/// Finds a button by name under the top-most dialog. A missing name throws, because Find then
	/// returns null.
	/// </summary>
	static GameObject ScreenButton(string name) {
		return UIScene.Top().transform.Find(name).gameObject;
	}

	[Fact]
	public void PauseStopsTimeAndMusicAndThePauseScreenResumesRestartsOrQuits() {
		Hud hud = PlayLevel();
		GameFlowController flow = Singleton<GameFlowController>.Instance;
		Assert.True(UIScene.Playing("world1"));

		Assert.True(UIScene.Click(hud.pauseButton));
		Assert.True(flow.Paused);
		Assert.Equal(0f, Time.timeScale);
		Assert.False(UIScene.Playing("world1"));
		Assert.False(hud.pauseButton.activeSelf);
		PauseScreen screen = Assert.IsType<PauseScreen>(UIScene.Top());
		// The title shown is the level's display name, which differs from the scene name in Level.
		Assert.Equal("Get Yourself Learned, Part 1", screen.titleLabel.text);
		Assert.True(screen.restartButton.activeSelf);

		Assert.True(UIScene.Click(ScreenButton("Resume")));
		Assert.False(flow.Paused);
		Assert.Equal(1f, Time.timeScale);
		Assert.True(UIScene.Playing("world1"));
		Assert.True(hud.pauseButton.activeSelf);
		Assert.False(screen.gameObject.activeSelf);

		// Restart with checkpoints on asks chapter or checkpoint; the checkpoint goes back in place.
		UIScene.Click(hud.pauseButton);
		Assert.True(UIScene.Click(ScreenButton("Restart")));
		UIConfirmationBox ask = Assert.IsType<UIConfirmationBox>(UIScene.Top());
		Assert.Equal("Restart from the start of the chapter or from the last checkpoint?", ask.descriptionLabel.text);
		// While the question shows, its buttons take clicks and the pause screen's Resume does
		// not.
		Assert.True(ask.acceptButton1.GetComponent<Collider>().enabled);
		Assert.False(screen.transform.Find("Resume").GetComponent<Collider>().enabled);
		// The second answer starts a load at once. When it is done the game is unpaused at normal
		// speed and no dialog is left.
		Assert.True(UIScene.Click(ask.acceptButton2));
		Assert.True(Singleton<GameProgression>.Instance.LoadInProgress());
		Assert.True(EngineHost.RunUntil(() => !Singleton<GameProgression>.Instance.LoadInProgress(), 300));
		Assert.False(flow.Paused);
		Assert.Equal(1f, Time.timeScale);
		Assert.False(Singleton<WindowManager>.Instance.AnyDialogShowing());

		// The HUD's restart button restarts at once; quit goes to level select.
		Assert.True(UIScene.Click(hud.restartButton));
		Assert.True(Singleton<GameProgression>.Instance.LoadInProgress());
		EngineHost.RunUntil(() => !Singleton<GameProgression>.Instance.LoadInProgress(), 300);
		UIScene.Click(hud.pauseButton);
		Assert.True(UIScene.Click(ScreenButton("Quit")));
		Assert.True(EngineHost.RunUntil(() => Application.loadedLevelName == "LevelSelect", 300));
		Assert.Empty(EngineHost.Errors);
	}

	[Fact]
	public void WithoutCheckpointsRestartAsksNothingAndTournamentsHideRestart() {
		Hud hud = PlayLevel();
		// With checkpoints switched off mid-level, Restart has no choice to offer and loads
		// directly without a dialog.
		Singleton<InventoryManager>.Instance.SetCheckpointsOn(false);
		UIScene.Click(hud.pauseButton);
		UIScene.Click(ScreenButton("Restart"));
		Assert.False(Singleton<WindowManager>.Instance.AnyDialogShowing());
		Assert.True(Singleton<GameProgression>.Instance.LoadInProgress());

		PauseScreen screen = PausePrefab();
		// Setup with the third argument true and the fourth false hides the restart button, and
		// the objective line gets the Coins text.
		screen.Setup(ObjectivesManager.ObjectiveType.Coins, Level, true, false);
		Assert.False(screen.restartButton.activeSelf);
		Assert.Equal("Collect all the coins", screen.objectiveLabel.text);
	}

	/// <summary>
	/// Builds a clickable toggle of type T under parent, with a label and a sprite named checkOn or
	/// checkOff. It wakes only when parent is active.
	/// </summary>
	static ToggleButton Toggle<T>(GameObject parent) where T : ToggleButton {
		GameObject go = Host.Child(parent, typeof(T).Name);
		go.AddComponent<BoxCollider>();
		UILabel label = UIScene.Add<UILabel>(go, "Label");
		UISprite sprite = UIScene.Add<UISprite>(go, "Sprite");
		T toggle = go.AddComponent<T>();
		toggle.label = label;
		toggle.sprite = sprite;
		toggle.spriteOnName = "checkOn";
		toggle.spriteOffName = "checkOff";
		return toggle;
	}

	[Fact]
	public void SettingsTogglesChangeShowAndKeepTheSettingAcrossRuns() {
		string save = Host.NewSaveFolder();
		PlayLevel(save);
		GameObject settings = UIScene.Prefab("Settings");
		ToggleButton music = Toggle<ToggleMusicButton>(settings);
		ToggleButton sfx = Toggle<ToggleSFXButton>(settings);
		ToggleButton hardcore = Toggle<ToggleHardcoreModeButton>(settings);
		// Activating after all toggles exist lets each show the current setting.
		settings.SetActive(true);
		Assert.Equal("On", music.label.text);

		UIScene.Click(music.gameObject);
		Assert.Equal("Off", music.label.text);
		Assert.Equal("checkOff", music.sprite.spriteName);
		// Three seconds later the level music is no longer heard.
		EngineHost.RunSeconds(3f);
		Assert.False(UIScene.Playing("world1"));
		UIScene.Click(sfx.gameObject);
		// With sound effects off, the confirm sound is not heard.
		Singleton<UISoundPlayer>.Instance.PlayConfirm();
		Assert.False(UIScene.Playing("confirm"));
		UIScene.Click(hardcore.gameObject);
		// Turning hardcore on switches checkpoints off in the inventory.
		Assert.False(Singleton<InventoryManager>.Instance.GetCheckpointsOn());
		EngineHost.Quit();

		Assert.True(Host.StartGame(save));
		UIScene.SetUp();
		Singleton<MusicController>.Instance.menuMusic = new AudioClip { name = "menu" };
		EngineHost.RunUntil(() => !Singleton<GameProgression>.Instance.LoadInProgress(), 300);
		// The saved music-off setting keeps the menu music silent in the new run.
		Assert.False(UIScene.Playing("menu"));
		settings = UIScene.Prefab("Settings");
		music = Toggle<ToggleMusicButton>(settings);
		sfx = Toggle<ToggleSFXButton>(settings);
		settings.SetActive(true);
		Assert.Equal("Off", music.label.text);
		Assert.Equal("Off", sfx.label.text);
		Singleton<UISoundPlayer>.Instance.PlayPayout();
		Assert.False(UIScene.Playing("payout"));

		// Back on: music starts again and the sounds play.
		UIScene.Click(music.gameObject);
		// Turning music back on starts the menu music at once.
		Assert.True(UIScene.Playing("menu"));
		UIScene.Click(sfx.gameObject);
		Singleton<UISoundPlayer>.Instance.PlayConfirm();
		Assert.True(UIScene.Playing("confirm"));
		Assert.Empty(EngineHost.Errors);
	}

	[Fact]
	public void TheDeviceLanguagePicksTheTextAndFonts() {
		Host.Boot();
		UIFont font = new GameObject("Font").AddComponent<UIFont>();
		UIFont jpFont = new GameObject("FontJP").AddComponent<UIFont>();
		var swap = new LanguageSelector.FontReplacement { enFont = font, jpReplacement = jpFont };
		// The finally block resets the global locale and line offset so later tests start in
		// English.
		try {
			PlatformDevice.Locale = "ja";
			UIScene.Language(swap);
			// The Japanese locale sets the replacement font and a line height offset of 4.
			Assert.Same(jpFont, font.replacement);
			Assert.Equal(4f, NGUIText.globalLineHeightOffset);
			UIScene.SetUp();
			GameObject button = new GameObject("Help");
			button.AddComponent<BoxCollider>();
			ShowDialogBoxButton show = button.AddComponent<ShowDialogBoxButton>();
			// The button holds text keys, and the dialog shows the localized text for them. With
			// only one accept text given, the second button stays hidden.
			show.standardDialogText = "RateUs";
			show.acceptButtonText = "AcceptButton";
			show.titleText = "TournamentRules";
			UIScene.Click(button);
			UIConfirmationBox box = Assert.IsType<UIConfirmationBox>(UIScene.Top());
			Assert.Equal("ゲームを評価してください！", box.descriptionLabel.text);
			Assert.False(box.acceptButton2.activeSelf);

			PlatformDevice.Locale = "en";
			UIScene.Language(swap);
			// Back in English the font replacement is cleared.
			Assert.Null(font.replacement);
		} finally {
			PlatformDevice.Locale = "en";
			NGUIText.globalLineHeightOffset = 0f;
		}
	}

	/// <summary>
	/// These two swatch entries serve as the highlight for a listening button and for a conflict;
	/// only their identity matters to the asserts.
	/// </summary>
	const ColorSwatch.ColorName Listening = ColorSwatch.ColorName.DialogSelectedButtonBackground;
	const ColorSwatch.ColorName Conflict = ColorSwatch.ColorName.LevelSelectTitle;

	/// <summary>The controller set-up dialog with a button for every action, shown.</summary>
	static UIControllerSetupDialog ControllerSetup(out ControllerKeySetupButton[] buttons) {
		// The swatch maps the three colour names to white so each ColorSelector can resolve them.
		GameObject colours = UIScene.Prefab("Colours");
		colours.AddComponent<ColorSwatch>().standardColors = new[] { ColorSwatch.ColorName.ObjectiveStarCompleted, Listening, Conflict }
			.Select(name => new ColorSwatch.ColorMap { colorName = name, color = Color.white }).ToArray();
		colours.SetActive(true);
		UIControllerSetupDialog dialog = UIScene.Dialog<UIControllerSetupDialog>("ControllerSetup");
		dialog.confirmSFX = UIScene.Sound("keySet");
		dialog.conflictSFX = UIScene.Sound("keyConflict");
		// Makes one button per ConfigurableKey in value order. Callers index the array by
		// (int)key, which holds while the values run 0, 1, 2 and so on with no gaps.
		buttons = ((InventoryManager.ConfigurableKey[])Enum.GetValues(typeof(InventoryManager.ConfigurableKey))).Select(key => {
			GameObject go = Host.Child(dialog.gameObject, "Key" + key);
			go.AddComponent<BoxCollider>();
			ControllerKeySetupButton button = go.AddComponent<ControllerKeySetupButton>();
			button.dialog = dialog;
			button.targetKey = key;
			button.listeningColor = Listening;
			button.conflictColor = Conflict;
			button.buttonColor = UIScene.Add<UISprite>(go, "Back").gameObject.AddComponent<ColorSelector>();
			button.buttonName = UIScene.Add<UILabel>(go, "Label");
			return button;
		}).ToArray();
		UIScene.Button(dialog.gameObject, "Reset", dialog, 0);
		Singleton<WindowManager>.Instance.ShowDialog(dialog);
		// Half a second lets the shown dialog take input.
		EngineHost.RunSeconds(0.5f);
		return dialog;
	}

	[Fact]
	public void ControllerSetupCapturesAPadButtonRefusesOneInUseAndTheGameUsesIt() {
		string save = Host.NewSaveFolder();
		Assert.True(Host.StartGame(save));
		UIScene.SetUp();
		EngineHost.RunUntil(() => !Singleton<GameProgression>.Instance.LoadInProgress(), 300);
		ControllerKeySetupButton[] buttons;
		UIControllerSetupDialog dialog = ControllerSetup(out buttons);
		ControllerKeySetupButton jump = buttons[(int)InventoryManager.ConfigurableKey.Jump];
		ControllerKeySetupButton attack = buttons[(int)InventoryManager.ConfigurableKey.Attack];
		Assert.Equal("Jump", jump.buttonName.text);

		// Clicking the Jump button puts it into listening, with its text and colour changed.
		Assert.True(UIScene.Click(jump.gameObject));
		Assert.Equal("Press a button...", jump.buttonName.text);
		Assert.Equal(Listening, jump.buttonColor.SelectedColor);
		// A key that is no pad button or arrow is not taken; listening goes on.
		UIScene.Press("a");
		Assert.Null(Singleton<InventoryManager>.Instance.GetControllerMapping(InventoryManager.ConfigurableKey.Jump));
		// A pad button held for one frame is taken. The label returns to the action name and the
		// key-set sound plays.
		Input.Set("joystick button 3", true);
		EngineHost.RunFrame();
		Assert.Equal("joystick button 3", Singleton<InventoryManager>.Instance.GetControllerMapping(InventoryManager.ConfigurableKey.Jump));
		Assert.Equal("Jump", jump.buttonName.text);
		Assert.True(UIScene.Playing("keySet"));
		Input.Set("joystick button 3", false);
		EngineHost.RunSeconds(1.5f);

		UIScene.Click(attack.gameObject);
		// The same pad button is refused for Attack, and both it and Jump show the conflict
		// colour.
		UIScene.Press("joystick button 3");
		Assert.Null(Singleton<InventoryManager>.Instance.GetControllerMapping(InventoryManager.ConfigurableKey.Attack));
		Assert.Equal(Conflict, attack.buttonColor.SelectedColor);
		Assert.Equal(Conflict, jump.buttonColor.SelectedColor);
		Assert.True(UIScene.Playing("keyConflict"));
		EngineHost.Quit();

		// The next run's touch controller turns the mapped pad button into a jump.
		Assert.True(Host.StartGame(save));
		// A touch controller made in the new run reads the saved mapping, so the pad button
		// triggers Button1.
		new GameObject("Input").AddComponent<TouchController>();
		EngineHost.RunFrame();
		Input.Set("joystick button 3", true);
		EngineHost.RunFrame();
		Assert.True(Singleton<InputManager>.Instance.GetTriggered(InputManager.KeyType.Button1));

		// Reset clears every mapping.
		UIScene.SetUp();
		dialog = ControllerSetup(out buttons);
		// Reset clears the Jump mapping, along with every other.
		UIScene.Click(dialog.transform.Find("Reset").gameObject);
		Assert.Null(Singleton<InventoryManager>.Instance.GetControllerMapping(InventoryManager.ConfigurableKey.Jump));
		Assert.Empty(EngineHost.Errors);
	}

	[Fact]
	public void UISoundsPlayOnlyWithSoundOnAndEachSceneHasItsMusic() {
		Hud hud = PlayLevel();
		Assert.True(UIScene.Playing("world1"));
		Assert.False(UIScene.Playing("menu"));
		UISoundPlayer sounds = Singleton<UISoundPlayer>.Instance;
		sounds.PlayConfirm();
		sounds.PlayPayout();
		Assert.True(UIScene.Playing("confirm"));
		Assert.True(UIScene.Playing("payout"));
		GameObject sound = UIScene.Prefab("Sound");
		sound.AddComponent<PlaySound>().clipSet = UIScene.Sound("whoosh");
		sound.SetActive(true);
		EngineHost.RunFrame();
		Assert.True(UIScene.Playing("whoosh"));
		GameObject back = new GameObject("Back", typeof(BoxCollider));
		back.AddComponent<PlayUISFX>().type = PlayUISFX.SFXType.cancel;
		UIScene.Click(back);
		Assert.True(UIScene.Playing("cancel"));

		// Sound is turned off in the inventory and the audio manager is toggled. After two seconds
		// the UI sounds are silent.
		Singleton<InventoryManager>.Instance.SetSoundOn(false);
		Singleton<AudioManager>.Instance.ToggleSound();
		EngineHost.RunSeconds(2f);
		sounds.PlayConfirm();
		sounds.PlayPayout();
		Assert.False(UIScene.Playing("confirm"));
		Assert.False(UIScene.Playing("payout"));

		// Leaving the level fades its music out; level select plays the menu music.
		UIScene.Click(hud.pauseButton);
		UIScene.Click(ScreenButton("Quit"));
		// Waits for the scene name and for the load to finish, since the menu music starts only
		// after both.
		Assert.True(EngineHost.RunUntil(() => Application.loadedLevelName == "LevelSelect" && !Singleton<GameProgression>.Instance.LoadInProgress(), 300));
		Assert.False(UIScene.Playing("world1"));
		Assert.True(UIScene.Playing("menu"));
	}

	[Fact]
	public void OnlyTheClosestLoopingSoundOfAClipPlays() {
		Host.Boot();
		GameObject listener = new GameObject("Listener");
		listener.AddComponent<AudioListener>();
		Singleton<AudioManager>.Instance.FindNewListener();
		AudioClip river = new AudioClip { name = "river" };
		// Near at 5 and far at −10 share the river clip, and the waterfall at 100 has its own.
		// With the listener at the origin, near (5 away) plays, far (10 away) does not, and the
		// waterfall is not playing.
		AudioController near = Looping("Near", river, new Vector3(5, 0, 0));
		AudioController far = Looping("Far", river, new Vector3(-10, 0, 0));
		AudioController outOfRange = Looping("Waterfall", new AudioClip { name = "waterfall" }, new Vector3(100, 0, 0));
		EngineHost.RunFrames(3);
		Assert.True(Source(near).isPlaying);
		Assert.False(Source(far).isPlaying);
		Assert.False(Source(outOfRange).isPlaying);

		// Worked example: at −9 the far source is 1 away and the near one 14, so the clip moves to
		// far.
		listener.transform.position = new Vector3(-9, 0, 0);
		EngineHost.RunFrames(3);
		Assert.False(Source(near).isPlaying);
		Assert.True(Source(far).isPlaying);

		// A faded-out controller stops; the other one takes the clip over.
		far.FadeOut();
		EngineHost.RunSeconds(1f);
		Assert.False(Source(far).isPlaying);
		// With far disabled, near is the only source left for the clip and starts again.
		far.gameObject.SetActive(false);
		EngineHost.RunFrames(3);
		Assert.True(Source(near).isPlaying);
		Assert.Empty(EngineHost.Errors);
	}

	/// <summary>
	/// Places an object with an AudioSource holding the clip and an AudioController over it.
	/// </summary>
	static AudioController Looping(string name, AudioClip clip, Vector3 position) {
		GameObject go = new GameObject(name);
		go.transform.position = position;
		go.AddComponent<AudioSource>().clip = clip;
		return go.AddComponent<AudioController>();
	}

	static AudioSource Source(AudioController controller) {
		return controller.GetComponent<AudioSource>();
	}
}
