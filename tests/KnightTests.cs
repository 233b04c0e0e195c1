/*
 * Drives the knight through a booted level one frame or second at a time and checks its motion,
 * attacks, deaths and respawns against the keys and axes it sets. Each test loads a level through
 * Load, sometimes building hazards, walls or triggers in its callback. It then steps the engine
 * with EngineHost and reads state through the static Player, Knight, Body and Inventory of
 * LevelScene. Axis values set on Input stay in force until set back to zero, so each held
 * direction is released before the next step. Every test ends by requiring that the engine logged
 * no errors.
 */
using UnityEngine;
using Xunit;
using static LevelScene;
using Style = KnightMotion.MovementStyle;
using Attack = KnightMotion.AttackType;

public class KnightTests {
	/// <summary>
	/// Short readers of the player's current position. They read the transform on each call, so a
	/// value stored in a local is a snapshot to compare against later.
	/// </summary>
	static float Y { get { return Player.transform.position.y; } }
	static float X { get { return Player.transform.position.x; } }

	[Fact]
	public void TheKnightRunsAndActsOnTheKeys() {
		Assert.True(Load());
		// The run is waited for before timing, so the one-second window measures only steady
		// running; the 5 to 7 unit range bounds the run speed.
		Assert.True(RunUntilRunning());
		float x = X;
		EngineHost.RunSeconds(1f);
		Assert.InRange(X - x, 5f, 7f);

		// Jump, then jump again in the air
		Press("Jump");
		// The knight is checked straight after Press, with no frames run here in between.
		Assert.False(Knight.Grounded);
		EngineHost.RunFrames(5);
		// The height five frames into the first jump is stored, so a rise after the second press
		// shows the double jump added upward speed.
		float before = Y;
		Press("Jump");
		Assert.True(Knight.DoubleJumped);
		EngineHost.RunFrames(3);
		Assert.True(Y > before);
		Assert.True(RunUntilRunning());

		// Down slides while held; standing up after release
		Input.SetAxis("Vertical", -1f);
		EngineHost.RunFrames(2);
		Assert.Equal(Style.Slide, Knight.Style);
		// The slide shrinks the collider to a vertical half-extent of 0.5, checked to three
		// decimals.
		Assert.Equal(0.5f, Knight.worldCollider.bounds.extents.y, 3);
		Input.SetAxis("Vertical", 0f);
		EngineHost.RunSeconds(0.6f);
		Assert.Equal(Style.Normal, Knight.Style);

		// Up raises the shield, the attack key swings the sword
		Input.SetAxis("Vertical", 1f);
		EngineHost.RunFrames(2);
		Assert.Equal(Attack.ShieldUp, Knight.Attack);
		Assert.True(Knight.shieldUpVolume.activeSelf);
		Input.SetAxis("Vertical", 0f);
		EngineHost.RunSeconds(0.5f);
		Assert.Equal(Attack.None, Knight.Attack);
		Press("Attack");
		Assert.Equal(Attack.Sword, Knight.Attack);
		Assert.True(Knight.swordVolume.activeSelf);
		EngineHost.RunSeconds(0.5f);
		Assert.Equal(Attack.None, Knight.Attack);
		Assert.Empty(EngineHost.Errors);
	}

	[Fact]
	public void InTheAirTheKnightSlidesDownAWallAndJumpsOffIt() {
		// The wall's left face is at x 12, half its 1-unit width short of its 12.5 centre, and its
		// 10-unit height centred at y 5 spans y 0 to 10.
		Assert.True(Load(() => Box("Wall", new Vector3(12.5f, 5f, 0f), new Vector3(1f, 10f, 4f), Constants.Layers.SolidToPlayer, false, null)));
		Assert.True(RunUntilRunning());
		// The jump is pressed past x 8 so the knight is in the air when it meets the wall face;
		// while sliding it faces left, with transform.right.x negative.
		Until(() => X > 8f);
		Press("Jump");
		Until(() => Knight.Style == Style.WallSlide);
		Assert.True(Player.transform.right.x < 0f);
		EngineHost.RunSeconds(0.3f);
		// After 0.3 seconds on the wall, the fall speed must stay between 0 and about 3 units a
		// second downward.
		Assert.InRange(Body.velocity.y, -3.01f, 0f);
		Press("Jump");
		Assert.Equal(Style.Normal, Knight.Style);
		// The jump off the wall sends the knight up and back to the left, and it keeps running
		// left after landing.
		Assert.True(Body.velocity.x < 0f && Body.velocity.y > 0f);
		Assert.True(RunUntilRunning());
		Assert.True(Body.velocity.x < 0f);
		Assert.Empty(EngineHost.Errors);
	}

	[Fact]
	public void MovesTheInventoryDoesNotAllowAreIgnored() {
		Assert.True(Load());
		Assert.True(RunUntilRunning());
		// The inventory flags are switched off after the run has started, and the knight must then
		// ignore jump, slide, shield and attack input.
		KnightInventory inventory = Inventory;
		inventory.JumpAllowed = false;
		inventory.SlideAllowed = false;
		inventory.ShieldAllowed = false;
		inventory.AttackAllowed = false;
		Press("Jump");
		Input.SetAxis("Vertical", -1f);
		EngineHost.RunFrames(2);
		// Two frames after the jump press and the down input, the knight is still grounded and not
		// sliding, so both inputs were ignored.
		Assert.True(Knight.Grounded);
		Assert.Equal(Style.Normal, Knight.Style);
		Input.SetAxis("Vertical", 1f);
		EngineHost.RunFrames(2);
		Input.SetAxis("Vertical", 0f);
		Press("Attack");
		Assert.Equal(Attack.None, Knight.Attack);

		// Jumping allowed but not the double jump
		inventory.JumpAllowed = true;
		inventory.DoubleJumpAllowed = false;
		Press("Jump");
		EngineHost.RunFrames(5);
		float vy = Body.velocity.y;
		Press("Jump");
		// Five frames into a normal jump, a second press neither sets DoubleJumped nor adds lift,
		// so the vertical speed has dropped below its stored value.
		Assert.False(Knight.DoubleJumped);
		Assert.True(Body.velocity.y < vy);
		Assert.Empty(EngineHost.Errors);
	}

	/// <summary>
	/// Progression singleton, which counts the deaths in the current level and reports whether a
	/// load is in progress.
	/// </summary>
	static GameProgression Progression { get { return Singleton<GameProgression>.Instance; } }

	[Fact]
	public void AHazardKillsTheKnightAndTheLevelGoesBackToTheCheckpoint() {
		// With checkpoints on, death on the spikes at x 10 knocks the knight back to the left and
		// respawns it without rebuilding the level, so Builds stays at 1.
		Assert.True(Load(() => Hazard("Spikes", 10f, HitRecord.HitType.Default)));
		Until(() => Knight.Style == Style.Death);
		Assert.True(Body.velocity.x < 0f);
		// The wait ends when the body is kinematic and no load is pending; the knight then stands
		// at x 0, one unit above GroundTop.
		Until(() => Body.isKinematic && !Progression.LoadInProgress());
		Assert.Equal(1, Progression.CurrentLevelDeaths);
		Assert.Equal(1, Builds);
		Assert.Equal(0f, X, 3);
		Assert.Equal(GroundTop + 1f, Player.transform.position.y, 3);
		// Ten more frames leave X unchanged, so the respawned knight waits for a jump before
		// running.
		EngineHost.RunFrames(10);
		Assert.Equal(0f, X, 3);
		Press("Jump", 2);
		Assert.True(RunUntilRunning());
		Assert.Empty(EngineHost.Errors);
	}

	/// <summary>
	/// Receives the HitComplete message sent to the object it is added to, counting the answers and
	/// keeping whether the last hit was taken.
	/// </summary>
	class HitListener : MonoBehaviour {
		public int answers;
		public bool took;
		void HitComplete(bool tookHit) { answers++; took = tookHit; }
	}

	[Fact]
	public void TheShieldBlocksABlockableHitAndABouncePadThrowsTheKnightUp() {
		HitListener listener = null;
		Assert.True(Load(() => {
			listener = Hazard("Arrow", 8f, HitRecord.HitType.ShieldBlockable).gameObject.AddComponent<HitListener>();
			Hazard("Pad", 16f, HitRecord.HitType.Bouncy);
		}));
		// The shield is held up with the vertical axis at 1 until the knight is past the arrow at
		// x 8, so the blockable hit is answered as not taken.
		Input.SetAxis("Vertical", 1f);
		Until(() => X > 9.5f);
		Input.SetAxis("Vertical", 0f);
		int answers = listener.answers;
		Assert.True(answers > 0);
		Assert.False(listener.took);
		Assert.NotEqual(Style.Death, Knight.Style);
		// The pad at x 16 throws the knight upward faster than 10 units a second, counts as a
		// bouncy double jump, and records no death.
		Until(() => Body.velocity.y > 10f);
		Assert.True(Knight.BouncyDoubleJumped);
		Assert.True(RunUntilRunning());
		Assert.Equal(0, Progression.CurrentLevelDeaths);

		// Without the shield the same hit is taken
		Player.transform.position = new Vector3(5f, GroundTop + 1f, 0f);
		Until(() => listener.answers > answers);
		Assert.True(listener.took);
		Assert.Equal(Style.Death, Knight.Style);
		Assert.Empty(EngineHost.Errors);
	}

	[Fact]
	public void WithCheckpointsOffAFallIntoAPitReloadsTheLevel() {
		// Checkpoints are switched off before the level starts. The pit death then stops the body
		// dead and rebuilds the level, so Builds reaches 2, instead of respawning.
		Assert.True(Load(() => Hazard("Pit", 6f, HitRecord.HitType.Pit),
			beforeLevel: () => Singleton<InventoryManager>.Instance.SetCheckpointsOn(false)));
		Until(() => Knight.Style == Style.Death);
		Assert.Equal(Vector3.zero, Body.velocity);
		Until(() => Builds == 2);
		Assert.Equal(1, Progression.CurrentLevelDeaths);
		Assert.True(TapToStart());
		Assert.Empty(EngineHost.Errors);
	}

	[Fact]
	public void WhenTheWindRunsDownTheKnightDiesUnlessAnActionWindsItUp() {
		// A lifeTime of 1 gives one second of wind, and each ActionSuccessful winds it up again.
		// After 1.4 seconds, with a wind at 0.7, the knight still lives; left without another
		// wind, it dies.
		Assert.True(Load(() => Inventory.lifeTime = 1f));
		Inventory.SendMessage("ActionSuccessful");
		EngineHost.RunSeconds(0.7f);
		Inventory.SendMessage("ActionSuccessful");
		EngineHost.RunSeconds(0.7f);
		Assert.NotEqual(Style.Death, Knight.Style);
		Until(() => Knight.Style == Style.Death);
		Assert.Equal(Vector3.zero, Body.velocity);
		Until(() => Progression.CurrentLevelDeaths == 1);
		Assert.Empty(EngineHost.Errors);
	}

	[Fact]
	public void SpeedTriggersForcedRollsLaneWarpsAndTheAcceleratorChangeTheRun() {
		Assert.True(Load(() => {
			// The fast trigger at x 5 sets a run speed of 9, a wall-jump x force of 7 and the
			// camera equalization time; the slow trigger at x 20 drops the speed to 3.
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
			warp.playerEffectAway = warp.playerEffectTowards = Inactive("WarpEffect", null);
			StayInactive(warp.playerEffectAway);
		}));
		Until(() => X > 6f);
		Assert.Equal(9f, Body.velocity.x, 3);
		Assert.Equal(KnightMotion.SpeedType.SpeedUp, Knight.CurrentSpeedType);
		Assert.Equal(7f, Knight.WallJumpForce.x);
		Assert.Equal(new Vector3(0.3f, 0.3f, 0.3f), FollowCamera.EqualizationTime);
		Until(() => X > 21f);
		Assert.Equal(3f, Body.velocity.x, 3);

		// Inside the roll zone the knight slides, and stands up after it
		Until(() => X > 28f);
		Assert.Equal(Style.Slide, Knight.Style);
		Until(() => X > 32.5f);
		Assert.Equal(Style.Slide, Knight.Style);
		Until(() => X > 36f);
		EngineHost.RunSeconds(0.5f);
		Assert.Equal(Style.Normal, Knight.Style);

		Until(() => X > 41f);
		// The warp to lane 1 moves the knight to z 12.
		Assert.Equal(12f, Player.transform.position.z);
		Assert.True(RunUntilRunning());

		// The accelerator raises the run speed over time
		new GameObject("Accelerator").AddComponent<KnightAccelerator>().rate = 1f;
		EngineHost.RunSeconds(1f);
		Assert.InRange(Body.velocity.x, 5.5f, 6.5f);
		Assert.Empty(EngineHost.Errors);
	}

	[Fact]
	public void AHitOnATagBackObjectIsAnsweredAsNotTaken() {
		HitListener listener = null;
		Assert.True(Load(() => {
			// The arrow starts at x 26 and moves left at 4 units a second without gravity until it
			// reaches the barrier at x 20, whose HitTagBack must answer the hit as not taken.
			Box("Barrier", new Vector3(20f, 5f, 0f), new Vector3(1f, 2f, 2f), Constants.Layers.Default, false, null).AddComponent<HitTagBack>();
			GameObject arrow = Box("Arrow", new Vector3(26f, 5f, 0f), new Vector3(0.5f, 0.2f, 0.2f), Constants.Layers.Projectile, false, null);
			arrow.AddComponent<HitObject>().hitType = HitRecord.HitType.ShieldBlockableArrow;
			listener = arrow.AddComponent<HitListener>();
			Rigidbody body = arrow.AddComponent<Rigidbody>();
			body.useGravity = false;
			body.velocity = new Vector3(-4f, 0f, 0f);
		}));
		Until(() => listener.answers > 0);
		Assert.False(listener.took);
		Assert.Empty(EngineHost.Errors);
	}

	[Fact]
	public void AnOverhangTurnsTheKnightWhereItIsAndAJumpNearAWallJumpsOffIt() {
		Assert.True(Load(() => {
			// Low enough to meet the knight's head, clear of its feet
			Box("Overhang", new Vector3(12.5f, 3.6f, 0f), new Vector3(1f, 4.8f, 4f), Constants.Layers.SolidToPlayer, false, null);
			Box("Wall", new Vector3(-8.5f, 5f, 0f), new Vector3(1f, 10f, 4f), Constants.Layers.SolidToPlayer, false, null);
		}));
		// The overhang's base is at y 1.2 (3.6 minus half of 4.8) and its left face at x 12;
		// meeting it, the knight turns left somewhere between x 11 and 12.
		Until(() => Player.transform.right.x < 0f);
		Assert.InRange(X, 11f, 12f);
		Assert.True(RunUntilRunning());
		// The first jump at x -4 is timed so the knight is still in the air near the wall's right
		// face, which sits at x -8.
		Until(() => X < -4f);
		Press("Jump");
		// Jump again before the wall is reached: the knight turns on it and jumps off
		Until(() => X < -6.6f);
		Press("Jump");
		Assert.True(Player.transform.right.x > 0f);
		Assert.True(Body.velocity.x > 0f && Body.velocity.y > 0f);
		Assert.True(RunUntilRunning());
		Assert.True(Body.velocity.x > 0f);
		Assert.Empty(EngineHost.Errors);
	}
}
