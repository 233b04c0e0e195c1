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
}
