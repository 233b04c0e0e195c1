using System.Linq;
using UnityEngine;
using Xunit;

public class TitleTests {
	[Fact]
	public void TitleSpawnsItsMenuStartsSamplingAndGrantsTheDailyRewardOncePerTerm() {
		Host.Boot();
		GameObject menu = MapScenes.Prefab("Main Menu", typeof(UIMainMenu));
		Assert.True(MapScenes.StartGame(
			("Title", () => MapScenes.Scene<MainMenuController>("Main Menu Controller", c => c.mainMenuPrefab = menu))));
		EngineHost.RunFrames(2);
		UIManager ui = Singleton<UIManager>.Instance;
		Assert.NotNull(ui.GetRoot().GetComponentInChildren<UIMainMenu>());
		Assert.True(Singleton<QualityControlManager>.Instance.IsSampling);

		InventoryManager inventory = Singleton<InventoryManager>.Instance;
		inventory.SpendTournamentLives(3);
		int lives = inventory.GetTournamentLives();
		Assert.False(Singleton<WindowManager>.Instance.AnyDialogShowing());
		Singleton<GameProgression>.Instance.CompleteLevel("Get Yourself Learned Part 1", new[] { ObjectivesManager.ObjectiveType.CompleteLevel });
		EngineHost.RunFrames(3);
		Assert.Equal(lives + 1, inventory.GetTournamentLives());
		UIDailyRewardConfirmationBox box = ui.GetRoot().GetComponentInChildren<UIDailyRewardConfirmationBox>();
		Assert.Equal("x1", box.amountLabel.text);
		box.Accept(0);
		EngineHost.RunFrames(10);
		Assert.Equal(lives + 1, inventory.GetTournamentLives());
		Assert.False(Singleton<WindowManager>.Instance.AnyDialogShowing());
		Assert.Empty(EngineHost.Errors);
	}
}
