using UnityEngine;
using Xunit;

public class CameraCheckpointTests {
	static KnightMotion Knight { get { return LevelScene.Knight; } }
	static Transform Player { get { return LevelScene.Player.transform; } }

	static GameObject Trigger(string name, float x) {
		return LevelScene.Box(name, new Vector3(x, LevelScene.GroundTop + 1f, 0f), new Vector3(0.5f, 4f, 2f), Constants.Layers.TriggerPlayer, true, null);
	}

	[Fact]
	public void AfterADeathTheLevelIsBackAsTheCheckpointSavedIt() {
		GameObject warp = null;
		Assert.True(LevelScene.Load(() => {
			Trigger("Checkpoint", 6f).AddComponent<LevelCheckpoint>();
			warp = Trigger("Warp", 10f);
			WarpToDifferentZ w = warp.AddComponent<WarpToDifferentZ>();
			w.warpToLane = 0;
			w.playerEffectAway = w.playerEffectTowards = LevelScene.Inactive("WarpEffect", null);
			LevelScene.StayInactive(w.playerEffectAway);
			SpeedChangeTrigger fast = Trigger("Faster", 13f).AddComponent<SpeedChangeTrigger>();
			fast.speedType = SpeedChangeTrigger.SpeedType.Fast;
			fast.fastSpeed = new Vector3(9f, 0f, 0f);
			LevelScene.Hazard("Spikes", 22f, HitRecord.HitType.Default);
		}));
		Assert.True(EngineHost.RunUntil(() => Singleton<CheckpointRegistry>.Instance.NumberofCheckpointsActivated == 2, 120));
		Assert.True(EngineHost.RunUntil(() => Knight.Speed.x == 9f, 120));
		Assert.False(warp.activeSelf);
		Assert.True(EngineHost.RunUntil(() => Knight.Style == KnightMotion.MovementStyle.Death, 120));
		Assert.True(EngineHost.RunUntil(() => LevelScene.Body.isKinematic && !Singleton<GameProgression>.Instance.LoadInProgress(), 300));

		Assert.Equal(1, LevelScene.Builds);
		// Back where the knight touched the checkpoint (its trigger starts at x = 5.75)
		float savedX = Player.position.x;
		Assert.InRange(savedX, 5f, 5.5f);
		Assert.Equal(6f, Knight.Speed.x);
		Assert.True(warp.activeSelf);
		EngineHost.RunFrames(10);
		Assert.Equal(savedX, Player.position.x, 3);
		LevelScene.Tap();
		Assert.True(LevelScene.RunUntilRunning());
		Assert.Equal(6f, LevelScene.Body.velocity.x, 3);
		Assert.Empty(EngineHost.Errors);
	}

	static Transform Camera { get { return LevelScene.MainCamera.transform; } }

	[Fact]
	public void TheCameraFollowsTheKnightAndSwingsToItsOtherSideWhenItTurns() {
		Assert.True(LevelScene.Load(() => LevelScene.Box("Wall", new Vector3(30.5f, 5f, 0f), new Vector3(1f, 10f, 4f), Constants.Layers.SolidToPlayer, false, null)));
		Assert.True(LevelScene.RunUntilRunning());
		EngineHost.RunSeconds(2f);
		Assert.Equal(4f, Camera.position.x - Player.position.x, 0);
		Assert.Equal(3f, Camera.position.y - Player.position.y, 1);
		Assert.Equal(-12f, Camera.position.z, 3);
		// Near the wall ahead the camera eases in behind the knight
		Assert.True(EngineHost.RunUntil(() => Player.position.x > 28f, 120));
		Assert.InRange(Camera.position.x - Player.position.x, -0.5f, 2f);
		Assert.True(EngineHost.RunUntil(() => Player.right.x < 0f, 30));
		EngineHost.RunSeconds(1.5f);
		Assert.Equal(-4f, Camera.position.x - Player.position.x, 0);
		Assert.Empty(EngineHost.Errors);
	}

	[Fact]
	public void BlockRegionsMagnetsAndShaftsChangeTheCameraWhileTheKnightIsInside() {
		Assert.True(LevelScene.Load(() => {
			LevelScene.Box("Block", new Vector3(25f, 2f, 0f), new Vector3(10f, 4f, 2f), Constants.Layers.TriggerPlayer, true, null).AddComponent<CameraBlockRegion>();
			CameraMagnet magnet = LevelScene.Box("Magnet", new Vector3(45f, 2f, 0f), new Vector3(10f, 4f, 2f), Constants.Layers.TriggerPlayer, true, null).AddComponent<CameraMagnet>();
			magnet.magnetPoint = LevelScene.Inactive("MagnetPoint", LevelScene.Root.transform).transform;
			magnet.magnetPoint.position = new Vector3(45f, 6f, 0f);
			LevelScene.Box("Shaft", new Vector3(65f, 2f, 0f), new Vector3(10f, 4f, 2f), Constants.Layers.TriggerPlayer, true, null).AddComponent<CameraShaftTrigger>();
		}));
		Assert.True(EngineHost.RunUntil(() => Player.position.x > 21f, 200));
		float blockedX = Camera.position.x;
		EngineHost.RunSeconds(1f);
		Assert.InRange(Camera.position.x, blockedX - 0.5f, blockedX + 0.5f);
		Assert.True(EngineHost.RunUntil(() => Player.position.x > 31f, 200));
		EngineHost.RunSeconds(1f);
		Assert.Equal(4f, Camera.position.x - Player.position.x, 0);

		float groundY = Camera.position.y;
		// The magnet pulls the camera up while the knight is in the air inside it
		Assert.True(EngineHost.RunUntil(() => Player.position.x > 41f, 200));
		LevelScene.Press("Jump");
		float top = groundY;
		for (int i = 0; i < 30; i++) {
			EngineHost.RunFrame();
			top = Mathf.Max(top, Camera.position.y);
		}
		Assert.True(top > groundY + 0.7f, "camera top " + top);
		Assert.True(EngineHost.RunUntil(() => Player.position.x > 52f, 200));
		EngineHost.RunSeconds(1f);
		Assert.Equal(groundY, Camera.position.y, 1);

		// In a shaft the camera keeps below the knight in the air, even while it rises
		Assert.True(EngineHost.RunUntil(() => Player.position.x > 61f, 200));
		LevelScene.Press("Jump");
		float low = groundY;
		for (int i = 0; i < 12; i++) {
			EngineHost.RunFrame();
			low = Mathf.Min(low, Camera.position.y);
		}
		Assert.True(low < groundY - 1f, "camera low " + low);
		Assert.True(EngineHost.RunUntil(() => Player.position.x > 72f, 200));
		EngineHost.RunSeconds(1f);
		Assert.Equal(groundY, Camera.position.y, 1);
		Assert.Empty(EngineHost.Errors);
	}

	[Fact]
	public void TheIntroSweepsTheCameraThenHandsOverAndTheShakerShakes() {
		IntroCameraMotion intro = null;
		Assert.True(LevelScene.Load(() => {
			LevelScene.MainCamera.AddComponent<CameraKeepZ>();
			intro = LevelScene.MainCamera.AddComponent<IntroCameraMotion>();
			intro.offsetFromTarget = new Vector3(20f, 5f, -30f);
			intro.duration = 2f;
			CameraShaker shaker = LevelScene.Inactive("Shaker", LevelScene.Root.transform).AddComponent<CameraShaker>();
			shaker.shakeMagnitude = 1f;
			shaker.shakeJitterDuration = 0.3f;
		}));
		Assert.False(LevelScene.Knight.enabled);
		Assert.False(LevelScene.FollowCamera.enabled);
		EngineHost.RunSeconds(1f);
		Assert.InRange(Camera.position.z, -42f, -12.5f);
		Assert.Equal(0f, Player.position.x, 3);
		Assert.True(EngineHost.RunUntil(() => !intro, 60));
		Assert.True(LevelScene.Knight.enabled && LevelScene.FollowCamera.enabled && LevelScene.MainCamera.GetComponent<CameraKeepZ>().enabled);
		Assert.Equal(new Vector3(4f, 4f, -12f), Camera.position);
		Assert.True(LevelScene.RunUntilRunning());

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
}
