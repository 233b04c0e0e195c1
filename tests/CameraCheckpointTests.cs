using UnityEngine;
using Xunit;
using static LevelScene;
using Style = KnightMotion.MovementStyle;

public class CameraCheckpointTests {
	static Transform Player { get { return LevelScene.Player.transform; } }

	[Fact]
	public void AfterADeathTheLevelIsBackAsTheCheckpointSavedIt() {
		GameObject warp = null;
		Animation flame = null;
		Assert.True(Load(() => {
			Trigger("Checkpoint", 6f).AddComponent<LevelCheckpoint>();
			// Torches whose playing flame is rewound on a restore; the unlit one (no clip) is left alone
			GameObject torches = Inactive("Torches", Root.transform);
			torches.AddComponent<ResetAnimationOnCheckpoint>();
			flame = Inactive("Flame", torches.transform).AddComponent<Animation>();
			flame.clip = new AnimationClip { name = "flicker", length = 100f };
			Inactive("Unlit", torches.transform).AddComponent<Animation>();
			warp = Trigger("Warp", 10f);
			WarpToDifferentZ w = warp.AddComponent<WarpToDifferentZ>();
			w.warpToLane = 0;
			w.playerEffectAway = w.playerEffectTowards = Inactive("WarpEffect", null);
			StayInactive(w.playerEffectAway);
			SpeedChangeTrigger fast = Trigger("Faster", 13f).AddComponent<SpeedChangeTrigger>();
			fast.speedType = SpeedChangeTrigger.SpeedType.Fast;
			fast.fastSpeed = new Vector3(9f, 0f, 0f);
			Hazard("Potion", 16f, HitRecord.HitType.Shrink);
			Hazard("Spikes", 22f, HitRecord.HitType.Default);
		}));
		Until(() => Singleton<CheckpointRegistry>.Instance.NumberofCheckpointsActivated == 2);
		Until(() => Knight.Speed.x == 9f);
		Assert.False(warp.activeSelf);
		Until(() => Player.localScale == Vector3.one * 0.5f);
		Until(() => Knight.Style == Style.Death);
		float flickered = flame["flicker"].time;
		Until(() => Body.isKinematic && !Singleton<GameProgression>.Instance.LoadInProgress());

		Assert.Equal(1, Builds);
		// Played on since the start, the flame started over at the restore
		Assert.True(flickered > 2f);
		Assert.InRange(flame["flicker"].time, 0f, 1f);
		// Back where the knight touched the checkpoint (its trigger starts at x = 5.75)
		float savedX = Player.position.x;
		Assert.InRange(savedX, 5f, 5.5f);
		Assert.Equal(6f, Knight.Speed.x);
		Assert.True(warp.activeSelf);
		EngineHost.RunFrames(10);
		Assert.Equal(savedX, Player.position.x, 3);
		// The knight is back at its checkpoint size, and stays there when the potion would wear off
		EngineHost.RunSeconds(5f);
		Assert.Equal(Vector3.one, Player.localScale);
		Tap();
		Assert.True(RunUntilRunning());
		Assert.Equal(6f, Body.velocity.x, 3);
		Assert.Empty(EngineHost.Errors);
	}

	static Transform Camera { get { return MainCamera.transform; } }

	[Fact]
	public void TheCameraFollowsTheKnightAndSwingsToItsOtherSideWhenItTurns() {
		FollowTarget backdrop = null, strip = null;
		Assert.True(Load(() => {
			Box("Wall", new Vector3(30.5f, 5f, 0f), new Vector3(1f, 10f, 4f), Constants.Layers.SolidToPlayer, false, null);
			// Scenery that follows the knight: all of it with offsets, and a strip along x only
			backdrop = Inactive("Backdrop", Root.transform).AddComponent<FollowTarget>();
			strip = Inactive("Strip", Root.transform).AddComponent<FollowTarget>();
			strip.transform.position = new Vector3(0f, -3f, 5f);
			backdrop.m_obj = strip.m_obj = LevelScene.Player;
			backdrop.m_offset = strip.m_offset = 2f;
			backdrop.m_yOffset = 1f;
			backdrop.m_zOffset = 30f;
			strip.m_followx = true;
		}));
		Assert.True(RunUntilRunning());
		EngineHost.RunSeconds(2f);
		Assert.Equal(4f, Camera.position.x - Player.position.x, 0);
		Assert.Equal(3f, Camera.position.y - Player.position.y, 1);
		Assert.Equal(-12f, Camera.position.z, 3);
		Assert.Equal(Player.position + new Vector3(2f, 1f, 30f), backdrop.transform.position);
		Assert.Equal(new Vector3(Player.position.x + 2f, -3f, 5f), strip.transform.position);
		// The same target again clears it: the strip goes back to where it started and stays
		strip.SendMessage("SetTarget", LevelScene.Player);
		EngineHost.RunFrames(3);
		Assert.Equal(new Vector3(0f, -3f, 5f), strip.transform.position);
		// Near the wall ahead the camera eases in behind the knight
		Until(() => Player.position.x > 28f);
		Assert.InRange(Camera.position.x - Player.position.x, -0.5f, 2f);
		Until(() => Player.right.x < 0f);
		EngineHost.RunSeconds(1.5f);
		Assert.Equal(-4f, Camera.position.x - Player.position.x, 0);
		Assert.Empty(EngineHost.Errors);
	}

	[Fact]
	public void BlockRegionsMagnetsAndShaftsChangeTheCameraWhileTheKnightIsInside() {
		Assert.True(Load(() => {
			Trigger("Block", 25f, 10f).AddComponent<CameraBlockRegion>();
			CameraMagnet magnet = Trigger("Magnet", 45f, 10f).AddComponent<CameraMagnet>();
			magnet.magnetPoint = Inactive("MagnetPoint", Root.transform).transform;
			magnet.magnetPoint.position = new Vector3(45f, 6f, 0f);
			Trigger("Shaft", 65f, 10f).AddComponent<CameraShaftTrigger>();
		}));
		Until(() => Player.position.x > 21f);
		float blockedX = Camera.position.x;
		EngineHost.RunSeconds(1f);
		Assert.InRange(Camera.position.x, blockedX - 0.5f, blockedX + 0.5f);
		Until(() => Player.position.x > 31f);
		EngineHost.RunSeconds(1f);
		Assert.Equal(4f, Camera.position.x - Player.position.x, 0);

		float groundY = Camera.position.y;
		// The magnet pulls the camera up while the knight is in the air inside it
		Until(() => Player.position.x > 41f);
		Press("Jump");
		float top = groundY;
		for (int i = 0; i < 30; i++) {
			EngineHost.RunFrame();
			top = Mathf.Max(top, Camera.position.y);
		}
		Assert.True(top > groundY + 0.7f, "camera top " + top);
		Until(() => Player.position.x > 52f);
		EngineHost.RunSeconds(1f);
		Assert.Equal(groundY, Camera.position.y, 1);

		// In a shaft the camera keeps below the knight in the air, even while it rises
		Until(() => Player.position.x > 61f);
		Press("Jump");
		float low = groundY;
		for (int i = 0; i < 12; i++) {
			EngineHost.RunFrame();
			low = Mathf.Min(low, Camera.position.y);
		}
		Assert.True(low < groundY - 1f, "camera low " + low);
		Until(() => Player.position.x > 72f);
		EngineHost.RunSeconds(1f);
		Assert.Equal(groundY, Camera.position.y, 1);
		Assert.Empty(EngineHost.Errors);
	}

	[Fact]
	public void TheIntroSweepsTheCameraThenHandsOverAndTheShakerShakes() {
		IntroCameraMotion intro = null;
		Assert.True(Load(() => {
			MainCamera.AddComponent<CameraKeepZ>();
			intro = MainCamera.AddComponent<IntroCameraMotion>();
			intro.offsetFromTarget = new Vector3(20f, 5f, -30f);
			intro.duration = 2f;
			CameraShaker shaker = Inactive("Shaker", Root.transform).AddComponent<CameraShaker>();
			shaker.shakeMagnitude = 1f;
			shaker.shakeJitterDuration = 0.3f;
		}));
		Assert.False(Knight.enabled);
		Assert.False(FollowCamera.enabled || MainCamera.GetComponent<CameraKeepZ>().enabled);
		EngineHost.RunSeconds(1f);
		Assert.InRange(Camera.position.z, -42f, -12.5f);
		Assert.Equal(0f, Player.position.x, 3);
		Until(() => !intro);
		Assert.True(Knight.enabled && FollowCamera.enabled && MainCamera.GetComponent<CameraKeepZ>().enabled);
		Assert.Equal(new Vector3(4f, 4f, -12f), Camera.position);
		Assert.True(RunUntilRunning());

		EngineHost.RunSeconds(1f);
		float y = Camera.position.y;
		Object.FindObjectOfType<CameraShaker>().Shake();
		float top = y;
		for (int i = 0; i < 10; i++) {
			EngineHost.RunFrame();
			top = Mathf.Max(top, Camera.position.y);
		}
		Assert.InRange(top - y, 0.9f, 1.5f);
		EngineHost.RunSeconds(2f);
		Assert.Equal(y, Camera.position.y, 2);
		Assert.Empty(EngineHost.Errors);
	}

	[Fact]
	public void ARegionThatBlocksNothingLeavesTheBlockOfTheRegionAroundIt() {
		Assert.True(Load(() => {
			Trigger("Block", 25f, 10f).AddComponent<CameraBlockRegion>();
			// Ahead of where the block holds the camera: entering it changes no limit
			Trigger("Inner", 25f, 1f).AddComponent<CameraBlockRegion>();
		}));
		Until(() => Player.position.x > 21f);
		float blockedX = Camera.position.x;
		Until(() => Player.position.x > 28f);
		Assert.Equal(blockedX, Camera.position.x, 1);
		Assert.Empty(EngineHost.Errors);
	}
}
