using UnityEngine;
using Xunit;

public class TutorialTests {
	[Fact]
	public void TheJumpTutorialStopsTimeShowsItsTextAndUnlocksTheJumpOnThePress() {
		UILabel label = null;
		Assert.True(LevelScene.Load(() => {
			GameObject zone = LevelScene.Box("JumpTutorial", new Vector3(10f, LevelScene.GroundTop + 1f, 0f), new Vector3(0.5f, 4f, 2f), Constants.Layers.TriggerPlayer, true, null);
			zone.AddComponent<CollisionActivator>().sendToTarget = zone;
			TutorialController tutorial = zone.AddComponent<TutorialController>();
			tutorial.popupTopic = TutorialController.Topic.Jump;
			tutorial.snapPosition = LevelScene.Inactive("Snap", LevelScene.Root.transform).transform;
			tutorial.snapPosition.position = new Vector3(12f, LevelScene.GroundTop + 1f, 0f);
			tutorial.cameraRollInDistance = 2f;
			tutorial.minimumDisplayTime = 0.5f;
			GameObject hud = LevelScene.Inactive("HUD", null);
			HUDManager manager = hud.AddComponent<HUDManager>();
			manager.tutorial = LevelScene.Inactive("Tutorial", hud.transform).AddComponent<HUDTutorial>();
			label = manager.tutorial.gameObject.AddComponent<UILabel>();
			manager.tutorial.label = label;
			LevelScene.StayInactive(manager.tutorial.gameObject);
		}));
		Assert.False(LevelScene.Inventory.JumpAllowed);
		LevelScene.Press("Jump");
		Assert.True(LevelScene.Knight.Grounded);

		Assert.True(EngineHost.RunUntil(() => Singleton<GameFlowController>.Instance.TutorialOn, 120));
		Assert.True(EngineHost.RunUntil(() => Time.timeScale == 0f, 60));
		Assert.True(label.gameObject.activeInHierarchy);
		Assert.Equal(Localization.Localize("TutorialJump"), label.text);
		// Snapped to x = 12, then slowed to a stop
		Assert.InRange(LevelScene.Player.transform.position.x, 12f, 13.5f);
		Assert.True(LevelScene.Inventory.JumpAllowed);
		Singleton<GameFlowController>.Instance.Pause();
		Assert.False(Singleton<GameFlowController>.Instance.Paused);

		Input.Set("Jump", true);
		Assert.True(EngineHost.RunUntil(() => !Singleton<GameFlowController>.Instance.TutorialOn, 10));
		Input.Set("Jump", false);
		EngineHost.RunFrames(3);
		Assert.Equal(1f, Time.timeScale);
		Assert.False(label.gameObject.activeInHierarchy);
		Assert.False(LevelScene.Knight.Grounded);
		Assert.True(LevelScene.Body.velocity.y > 0f);
		Assert.Empty(EngineHost.Errors);
	}
}
