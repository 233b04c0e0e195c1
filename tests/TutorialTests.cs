/*
 * Drives a built level through the jump tutorial. The scene callback places a trigger zone with a
 * TutorialController, and a HUD whose popup and jump button start hidden. The test then checks
 * that reaching the zone freezes time, shows the localized text and unlocks the jump, and that
 * holding Jump ends the tutorial and launches the knight. Load, Trigger, Inactive and the other
 * helpers come from LevelScene through the static using.
 */
using UnityEngine;
using Xunit;
using static LevelScene;
using Style = KnightMotion.MovementStyle;

public class TutorialTests {
	[Fact]
	public void TheJumpTutorialStopsTimeShowsItsTextAndUnlocksTheJumpOnThePress() {
		UILabel label = null;
		GameObject jumpButton = null;
		Assert.True(Load(() => {
			GameObject zone = Trigger("JumpTutorial", 10f);
			zone.AddComponent<CollisionActivator>().sendToTarget = zone;
			TutorialController tutorial = zone.AddComponent<TutorialController>();
			tutorial.popupTopic = TutorialController.Topic.Jump;
			tutorial.snapPosition = Inactive("Snap", Root.transform).transform;
			tutorial.snapPosition.position = new Vector3(12f, GroundTop + 1f, 0f);
			tutorial.cameraRollInDistance = 2f;
			tutorial.minimumDisplayTime = 0.5f;
			GameObject hud = Inactive("HUD", null);
			HUDManager manager = hud.AddComponent<HUDManager>();
			manager.tutorial = Inactive("Tutorial", hud.transform).AddComponent<HUDTutorial>();
			label = manager.tutorial.gameObject.AddComponent<UILabel>();
			manager.tutorial.label = label;
			StayInactive(manager.tutorial.gameObject);
			manager.buttons = hud.AddComponent<HUDButtonParams>();
			jumpButton = manager.buttons.jumpButtonRoot = Inactive("JumpButton", hud.transform);
		}));
		Assert.False(Inventory.JumpAllowed);
		Assert.False(jumpButton.activeSelf);
		// Jump is still locked at this point, so this press must leave the knight on the ground.
		Press("Jump");
		Assert.True(Knight.Grounded);

		Until(() => Singleton<GameFlowController>.Instance.TutorialOn);
		Until(() => Time.timeScale == 0f);
		Assert.True(label.gameObject.activeInHierarchy);
		Assert.Equal(Localization.Localize("TutorialJump"), label.text);
		// Snapped to x = 12, then slowed to a stop
		Assert.InRange(Player.transform.position.x, 12f, 13.5f);
		Assert.True(Inventory.JumpAllowed);
		Assert.True(jumpButton.activeSelf);
		// A pause request during the tutorial is refused, so Paused stays false while time is
		// already stopped.
		Singleton<GameFlowController>.Instance.Pause();
		Assert.False(Singleton<GameFlowController>.Instance.Paused);

		// Jump is held until the tutorial closes and only released afterwards; that same press is
		// asserted to be the first jump, and the three frames let it take effect.
		Input.Set("Jump", true);
		Until(() => !Singleton<GameFlowController>.Instance.TutorialOn);
		Input.Set("Jump", false);
		EngineHost.RunFrames(3);
		Assert.Equal(1f, Time.timeScale);
		Assert.False(label.gameObject.activeInHierarchy);
		Assert.False(Knight.Grounded);
		Assert.True(Body.velocity.y > 0f);
		// The wind-up topic has no text of its own: the popup keeps the last one
		Singleton<HUDManager>.Instance.ShowTutorial(TutorialController.Topic.Windup);
		Assert.Equal(Localization.Localize("TutorialJump"), label.text);
		Assert.Empty(EngineHost.Errors);
	}
}
