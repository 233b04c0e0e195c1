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
}
