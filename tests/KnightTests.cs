using UnityEngine;
using Xunit;

public class KnightTests {
	static KnightMotion Knight { get { return LevelScene.Knight; } }
	static float Y { get { return LevelScene.Player.transform.position.y; } }

	[Fact]
	public void TheKnightRunsAndActsOnTheKeys() {
		Assert.True(LevelScene.Load());
		Assert.True(LevelScene.RunUntilRunning());
		float x = LevelScene.Player.transform.position.x;
		EngineHost.RunSeconds(1f);
		Assert.InRange(LevelScene.Player.transform.position.x - x, 5f, 7f);

		// Jump, then jump again in the air
		LevelScene.Press("Jump");
		Assert.False(Knight.Grounded);
		EngineHost.RunFrames(5);
		float before = Y;
		LevelScene.Press("Jump");
		Assert.True(Knight.DoubleJumped);
		EngineHost.RunFrames(3);
		Assert.True(Y > before);
		Assert.True(LevelScene.RunUntilRunning());

		// Down slides while held; standing up after release
		Input.SetAxis("Vertical", -1f);
		EngineHost.RunFrames(2);
		Assert.Equal(KnightMotion.MovementStyle.Slide, Knight.Style);
		Assert.Equal(0.5f, Knight.worldCollider.bounds.extents.y, 3);
		Input.SetAxis("Vertical", 0f);
		EngineHost.RunSeconds(0.6f);
		Assert.Equal(KnightMotion.MovementStyle.Normal, Knight.Style);

		// Up raises the shield, the attack key swings the sword
		Input.SetAxis("Vertical", 1f);
		EngineHost.RunFrames(2);
		Assert.Equal(KnightMotion.AttackType.ShieldUp, Knight.Attack);
		Assert.True(Knight.shieldUpVolume.activeSelf);
		Input.SetAxis("Vertical", 0f);
		EngineHost.RunSeconds(0.5f);
		Assert.Equal(KnightMotion.AttackType.None, Knight.Attack);
		LevelScene.Press("Attack");
		Assert.Equal(KnightMotion.AttackType.Sword, Knight.Attack);
		Assert.True(Knight.swordVolume.activeSelf);
		EngineHost.RunSeconds(0.5f);
		Assert.Equal(KnightMotion.AttackType.None, Knight.Attack);
		Assert.Empty(EngineHost.Errors);
	}

	[Fact]
	public void InTheAirTheKnightSlidesDownAWallAndJumpsOffIt() {
		Assert.True(LevelScene.Load(() => LevelScene.Box("Wall", new Vector3(12.5f, 5f, 0f), new Vector3(1f, 10f, 4f), Constants.Layers.SolidToPlayer, false, null)));
		Assert.True(LevelScene.RunUntilRunning());
		Assert.True(EngineHost.RunUntil(() => LevelScene.Player.transform.position.x > 8f, 120));
		LevelScene.Press("Jump");
		Assert.True(EngineHost.RunUntil(() => Knight.Style == KnightMotion.MovementStyle.WallSlide, 60));
		Assert.True(LevelScene.Player.transform.right.x < 0f);
		EngineHost.RunSeconds(0.3f);
		Assert.InRange(LevelScene.Body.velocity.y, -3.01f, 0f);
		LevelScene.Press("Jump");
		Assert.Equal(KnightMotion.MovementStyle.Normal, Knight.Style);
		Assert.True(LevelScene.Body.velocity.x < 0f && LevelScene.Body.velocity.y > 0f);
		Assert.True(LevelScene.RunUntilRunning());
		Assert.True(LevelScene.Body.velocity.x < 0f);
		Assert.Empty(EngineHost.Errors);
	}

	[Fact]
	public void MovesTheInventoryDoesNotAllowAreIgnored() {
		Assert.True(LevelScene.Load());
		Assert.True(LevelScene.RunUntilRunning());
		KnightInventory inventory = LevelScene.Inventory;
		inventory.JumpAllowed = false;
		inventory.SlideAllowed = false;
		inventory.ShieldAllowed = false;
		inventory.AttackAllowed = false;
		LevelScene.Press("Jump");
		Input.SetAxis("Vertical", -1f);
		EngineHost.RunFrames(2);
		Assert.True(Knight.Grounded);
		Assert.Equal(KnightMotion.MovementStyle.Normal, Knight.Style);
		Input.SetAxis("Vertical", 1f);
		EngineHost.RunFrames(2);
		Input.SetAxis("Vertical", 0f);
		LevelScene.Press("Attack");
		Assert.Equal(KnightMotion.AttackType.None, Knight.Attack);

		// Jumping allowed but not the double jump
		inventory.JumpAllowed = true;
		inventory.DoubleJumpAllowed = false;
		LevelScene.Press("Jump");
		EngineHost.RunFrames(5);
		float vy = LevelScene.Body.velocity.y;
		LevelScene.Press("Jump");
		Assert.False(Knight.DoubleJumped);
		Assert.True(LevelScene.Body.velocity.y < vy);
		Assert.Empty(EngineHost.Errors);
	}

	static GameProgression Progression { get { return Singleton<GameProgression>.Instance; } }

	[Fact]
	public void AHazardKillsTheKnightAndTheLevelGoesBackToTheCheckpoint() {
		Assert.True(LevelScene.Load(() => LevelScene.Hazard("Spikes", 10f, HitRecord.HitType.Default)));
		Assert.True(EngineHost.RunUntil(() => Knight.Style == KnightMotion.MovementStyle.Death, 120));
		Assert.True(LevelScene.Body.velocity.x < 0f);
		Assert.True(EngineHost.RunUntil(() => LevelScene.Body.isKinematic && !Progression.LoadInProgress(), 300));
		Assert.Equal(1, Progression.CurrentLevelDeaths);
		Assert.Equal(1, LevelScene.Builds);
		Assert.Equal(0f, LevelScene.Player.transform.position.x, 3);
		Assert.Equal(LevelScene.GroundTop + 1f, LevelScene.Player.transform.position.y, 3);
		EngineHost.RunFrames(10);
		Assert.Equal(0f, LevelScene.Player.transform.position.x, 3);
		LevelScene.Press("Jump", 2);
		Assert.True(LevelScene.RunUntilRunning());
		Assert.Empty(EngineHost.Errors);
	}

	class HitListener : MonoBehaviour {
		public int answers;
		public bool took;
		void HitComplete(bool tookHit) { answers++; took = tookHit; }
	}

	[Fact]
	public void TheShieldBlocksABlockableHitAndABouncePadThrowsTheKnightUp() {
		HitListener listener = null;
		Assert.True(LevelScene.Load(() => {
			listener = LevelScene.Hazard("Arrow", 8f, HitRecord.HitType.ShieldBlockable).gameObject.AddComponent<HitListener>();
			LevelScene.Hazard("Pad", 16f, HitRecord.HitType.Bouncy);
		}));
		Input.SetAxis("Vertical", 1f);
		Assert.True(EngineHost.RunUntil(() => LevelScene.Player.transform.position.x > 9.5f, 120));
		Input.SetAxis("Vertical", 0f);
		int answers = listener.answers;
		Assert.True(answers > 0);
		Assert.False(listener.took);
		Assert.NotEqual(KnightMotion.MovementStyle.Death, Knight.Style);
		Assert.True(EngineHost.RunUntil(() => LevelScene.Body.velocity.y > 10f, 90));
		Assert.True(Knight.BouncyDoubleJumped);
		Assert.True(LevelScene.RunUntilRunning());
		Assert.Equal(0, Progression.CurrentLevelDeaths);

		// Without the shield the same hit is taken
		LevelScene.Player.transform.position = new Vector3(5f, LevelScene.GroundTop + 1f, 0f);
		Assert.True(EngineHost.RunUntil(() => listener.answers > answers, 60));
		Assert.True(listener.took);
		Assert.Equal(KnightMotion.MovementStyle.Death, Knight.Style);
		Assert.Empty(EngineHost.Errors);
	}

	[Fact]
	public void WithCheckpointsOffAFallIntoAPitReloadsTheLevel() {
		Assert.True(LevelScene.Load(() => LevelScene.Hazard("Pit", 6f, HitRecord.HitType.Pit),
			beforeLevel: () => Singleton<InventoryManager>.Instance.SetCheckpointsOn(false)));
		Assert.True(EngineHost.RunUntil(() => Knight.Style == KnightMotion.MovementStyle.Death, 90));
		Assert.Equal(Vector3.zero, LevelScene.Body.velocity);
		Assert.True(EngineHost.RunUntil(() => LevelScene.Builds == 2, 300));
		Assert.Equal(1, Progression.CurrentLevelDeaths);
		Assert.True(LevelScene.TapToStart());
		Assert.Empty(EngineHost.Errors);
	}

	[Fact]
	public void WhenTheWindRunsDownTheKnightDiesUnlessAnActionWindsItUp() {
		Assert.True(LevelScene.Load(() => LevelScene.Inventory.lifeTime = 1f));
		LevelScene.Inventory.SendMessage("ActionSuccessful");
		EngineHost.RunSeconds(0.7f);
		LevelScene.Inventory.SendMessage("ActionSuccessful");
		EngineHost.RunSeconds(0.7f);
		Assert.NotEqual(KnightMotion.MovementStyle.Death, Knight.Style);
		Assert.True(EngineHost.RunUntil(() => Knight.Style == KnightMotion.MovementStyle.Death, 30));
		Assert.Equal(Vector3.zero, LevelScene.Body.velocity);
		Assert.True(EngineHost.RunUntil(() => Progression.CurrentLevelDeaths == 1, 60));
		Assert.Empty(EngineHost.Errors);
	}

	static GameObject Trigger(string name, float x, float width) {
		return LevelScene.Box(name, new Vector3(x, LevelScene.GroundTop + 1f, 0f), new Vector3(width, 4f, 2f), Constants.Layers.TriggerPlayer, true, null);
	}

	[Fact]
	public void SpeedTriggersForcedRollsLaneWarpsAndTheAcceleratorChangeTheRun() {
		Assert.True(LevelScene.Load(() => {
			SpeedChangeTrigger fast = Trigger("Fast", 5f, 0.5f).AddComponent<SpeedChangeTrigger>();
			fast.speedType = SpeedChangeTrigger.SpeedType.Fast;
			fast.fastSpeed = new Vector3(9f, 0f, 0f);
			fast.fastSpeedWallJumpX = 7f;
			fast.fastCameraEqualizationTime = new Vector3(0.3f, 0.3f, 0.3f);
			SpeedChangeTrigger slow = Trigger("Slow", 20f, 0.5f).AddComponent<SpeedChangeTrigger>();
			slow.speedType = SpeedChangeTrigger.SpeedType.Slow;
			slow.slowSpeed = new Vector3(3f, 0f, 0f);
			Trigger("Roll", 30f, 6f).AddComponent<ForceRoll>();
			WarpToDifferentZ warp = Trigger("Warp", 40f, 0.5f).AddComponent<WarpToDifferentZ>();
			warp.warpToLane = 1;
			warp.playerEffectAway = warp.playerEffectTowards = LevelScene.Inactive("WarpEffect", null);
			LevelScene.StayInactive(warp.playerEffectAway);
		}));
		Assert.True(EngineHost.RunUntil(() => LevelScene.Player.transform.position.x > 6f, 120));
		Assert.Equal(9f, LevelScene.Body.velocity.x, 3);
		Assert.Equal(KnightMotion.SpeedType.SpeedUp, Knight.CurrentSpeedType);
		Assert.Equal(7f, Knight.WallJumpForce.x);
		Assert.Equal(new Vector3(0.3f, 0.3f, 0.3f), LevelScene.FollowCamera.EqualizationTime);
		Assert.True(EngineHost.RunUntil(() => LevelScene.Player.transform.position.x > 21f, 120));
		Assert.Equal(3f, LevelScene.Body.velocity.x, 3);

		// Inside the roll zone the knight slides, and stands up after it
		Assert.True(EngineHost.RunUntil(() => LevelScene.Player.transform.position.x > 28f, 300));
		Assert.Equal(KnightMotion.MovementStyle.Slide, Knight.Style);
		Assert.True(EngineHost.RunUntil(() => LevelScene.Player.transform.position.x > 32.5f, 300));
		Assert.Equal(KnightMotion.MovementStyle.Slide, Knight.Style);
		Assert.True(EngineHost.RunUntil(() => LevelScene.Player.transform.position.x > 36f, 300));
		EngineHost.RunSeconds(0.5f);
		Assert.Equal(KnightMotion.MovementStyle.Normal, Knight.Style);

		Assert.True(EngineHost.RunUntil(() => LevelScene.Player.transform.position.x > 41f, 300));
		Assert.Equal(12f, LevelScene.Player.transform.position.z);
		Assert.True(LevelScene.RunUntilRunning());

		// The accelerator raises the run speed over time
		new GameObject("Accelerator").AddComponent<KnightAccelerator>().rate = 1f;
		EngineHost.RunSeconds(1f);
		Assert.InRange(LevelScene.Body.velocity.x, 5.5f, 6.5f);
		Assert.Empty(EngineHost.Errors);
	}

	[Fact]
	public void AHitOnATagBackObjectIsAnsweredAsNotTaken() {
		HitListener listener = null;
		Assert.True(LevelScene.Load(() => {
			LevelScene.Box("Barrier", new Vector3(20f, 5f, 0f), new Vector3(1f, 2f, 2f), Constants.Layers.Default, true, null).AddComponent<HitTagBack>();
			GameObject arrow = LevelScene.Box("Arrow", new Vector3(26f, 5f, 0f), new Vector3(0.5f, 0.2f, 0.2f), Constants.Layers.Projectile, true, null);
			arrow.AddComponent<HitObject>().hitType = HitRecord.HitType.ShieldBlockableArrow;
			listener = arrow.AddComponent<HitListener>();
			Rigidbody body = arrow.AddComponent<Rigidbody>();
			body.useGravity = false;
			body.velocity = new Vector3(-4f, 0f, 0f);
		}));
		Assert.True(EngineHost.RunUntil(() => listener.answers > 0, 90));
		Assert.False(listener.took);
		Assert.Empty(EngineHost.Errors);
	}
}
