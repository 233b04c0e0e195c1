/*
 * Drives two presentation features end to end in the engine host. The first test plays a whole
 * tournament and then clicks a share button built like the complete screen's. It checks that the
 * objects in hideForShot go inactive for the capture, that PlatformSharing receives a message and
 * a screenshot saved under the persistent data path, and that the hidden objects come back
 * afterwards. The second test builds four icon sprites and a cell-sheet animator, steps time by
 * fixed amounts and checks the frame each one shows.
 */
using System.IO;
using UnityEngine;
using Xunit;

public class ShareTests {
	[Fact]
	public void SharingARunFormatsTheMessageCapturesTheScreenAndHandsBothOn() {
		TournamentScene.StartGame();
		UIScene.Language();
		// The other player's 5000 is posted before the tournament starts, and the run is expected
		// to finish below it, which is why the message asserts rank #2.
		PlatformLeaderboard.AddOtherPlayer(TournamentManager.GetLeaderboardID(), 5000);
		TournamentScene.ClickTournamentButton();
		(Object.FindObjectOfType(typeof(TournamentStartDialog)) as TournamentStartDialog).Accept(0);
		TournamentScene.WaitForLoad(Singleton<GameProgression>.Instance.GetCurrentLevel());
		// Each level adds 30 coins before the next one starts. The asserted 150 in the message
		// means five levels at 30 each.
		while (Singleton<TournamentManager>.Instance.TournamentActive) {
			TournamentScene.CollectCoins(30);
			Singleton<TournamentManager>.Instance.PlayNextLevel();
			TournamentScene.WaitForLoad(Singleton<GameProgression>.Instance.GetCurrentLevel());
		}

		// The complete screen's share button, with the parts hidden for the shot.
		GameObject hud = new GameObject("ShareHidden");
		GameObject button = new GameObject("TweetButton");
		button.AddComponent<BoxCollider>();
		SocialNetworkScreenshot share = button.AddComponent<SocialNetworkScreenshot>();
		share.platform = SocialNetworkScreenshot.socialPlatform.Twitter;
		share.hideForShot = new[] { hud };
		Singleton<ClickFocusManager>.Instance.ClearClickFocus();
		button.SendMessage("OnClick");
		// The hidden parts go off inside the click call itself, before any frame has run to take
		// the shot.
		Assert.False(hud.activeSelf);
		// Three frames give the capture and the hand-off time to finish. Only after them are the
		// message, the file and the restored HUD checked.
		EngineHost.RunFrames(3);

		Assert.Equal("Twitter", PlatformSharing.LastNetwork);
		Assert.Equal("I ranked #2 in the tournament with 150 coins!", PlatformSharing.LastMessage);
		Assert.StartsWith(Application.persistentDataPath, PlatformSharing.LastImagePath);
		Assert.True(File.Exists(PlatformSharing.LastImagePath));
		Assert.True(hud.activeSelf);
		Assert.Empty(EngineHost.Errors);
	}

	/// <summary>
	/// Builds an inactive two-frame icon whose frames sit in one 64-pixel column of the sheet at x
	/// = left, the first at top 0 and the second at top 64. Each frame lasts 0.5 s, so a full cycle
	/// takes 1 s.
	/// </summary>
	static SpriteDefinition Icon(string name, SpriteDefinition.PlayMode mode, int left) {
		SpriteDefinition icon = new SpriteDefinition();
		icon.name = name;
		icon.position = new GameObject(name);
		icon.position.SetActive(false);
		icon.width = 1f;
		icon.height = 1f;
		icon.animation = new SpriteDefinition.SpriteAnimation();
		icon.animation.playMode = mode;
		icon.animation.frames = new SpriteDefinition.AnimationFrame[2];
		for (int i = 0; i < 2; i++) {
			SpriteDefinition.AnimationFrame frame = new SpriteDefinition.AnimationFrame();
			frame.left = left;
			frame.top = 64 * i;
			frame.width = 64;
			frame.height = 64;
			frame.duration = 0.5f;
			icon.animation.frames[i] = frame;
		}
		return icon;
	}

	[Fact]
	public void TheIconsAnimateThroughTheSpriteManagerAndTheSheetThroughItsCells() {
		Host.Boot();
		GameObject camera = new GameObject("Camera");
		camera.AddComponent<Camera>();
		GameObject sheet = new GameObject("Icons");
		SpriteManager manager = sheet.AddComponent<SpriteManager>();
		manager.material = new Material((Shader)null);
		manager.material.mainTexture = new Texture2D(256, 256);
		SocialMediaSprites icons = sheet.AddComponent<SocialMediaSprites>();
		icons.spriteMan = manager;
		// Turned off so every icon starts on frame 0 and the timings below land exactly on known
		// frames.
		icons.randomizeStartFrame = false;
		icons.sprites = new[] {
			Icon("Twitter", SpriteDefinition.PlayMode.Loop, 0),
			Icon("Facebook", SpriteDefinition.PlayMode.Once, 64),
			Icon("GooglePlus", SpriteDefinition.PlayMode.Clamp, 128),
			Icon("GooglePlusGames", SpriteDefinition.PlayMode.Loop, 192)
		};
		GameObject cells = new GameObject("Animated sheet");
		cells.SetActive(false);
		MeshRenderer cellsRenderer = cells.AddComponent<MeshRenderer>();
		SpriteAnimator animator = cells.AddComponent<SpriteAnimator>();
		animator.myTexture = cellsRenderer;
		animator.colCount = 4;
		animator.rowCount = 2;
		animator.fps = 4;
		cells.SetActive(true);

		// After the first 0.1 s the icons are active and still on frame 0, since 0.1 < 0.5.
		EngineHost.RunFrame(0.1f);
		Assert.True(icons.sprites[3].Position.activeSelf);
		Assert.Equal(0, icons.sprites[0].CurrentFrame);

		// At 0.7 s every icon is on its second frame, the sheet on cell 2 (column 2 of the top row).
		EngineHost.RunFrame(0.3f);
		EngineHost.RunFrame(0.3f);
		// Time is now 0.1 + 0.3 + 0.3 = 0.7 s, and 0.7 / 0.5 puts the icons on frame 1. The sheet
		// at 4 fps is at 0.7 × 4 = 2.8, so cell 2. Four columns and two rows give a cell scale of
		// (0.25, 0.5) and an offset x of 2 × 0.25 = 0.5.
		Assert.Equal(1, icons.sprites[0].CurrentFrame);
		Assert.Equal(new Vector2(0.5f, 0.5f), cellsRenderer.material.mainTextureOffset);
		Assert.Equal(new Vector2(0.25f, 0.5f), cellsRenderer.material.mainTextureScale);

		// Past the end: Loop wraps, Clamp stays on the last frame, Once hides.
		EngineHost.RunFrame(0.3f);
		EngineHost.RunFrame(0.3f);
		// At 1.3 s the 1 s cycle is over. Loop wraps to 1.3 − 1.0 = 0.3 s, which is frame 0. Clamp
		// holds frame 1, and Once hides its icon.
		Assert.Equal(0, icons.sprites[0].CurrentFrame);
		Assert.Equal(1, icons.sprites[2].CurrentFrame);
		Assert.False(icons.sprites[1].Visible);
		Assert.True(icons.sprites[2].Visible);
		Assert.Empty(EngineHost.Errors);
	}
}
