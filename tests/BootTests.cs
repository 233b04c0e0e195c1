/*
 * Boots the game twice on one fresh save folder. The first start must make a new game with the
 * starting gear, and the second must continue it. Analytics lines in the captured log tell the two
 * apart.
 */
using UnityEngine;
using Xunit;

public class BootTests {
	[Fact]
	public void FirstRunStartsANewGameAndTheNextRunContinuesIt() {
		string save = Host.NewSaveFolder();
		var log = Host.CaptureLog();
		Assert.True(Host.StartGame(save));
		InventoryManager inventory = Singleton<InventoryManager>.Instance;
		// Every starting item must be owned, and all but default_head must also be equipped. The
		// item name is the assertion message, so a failure names the item.
		foreach (string item in new[] { "helm_feathered", "default_head", "default_body", "default_shield", "default_sword", "trail_blue" }) {
			Assert.True(inventory.GetOwned(item), item);
			Assert.Equal(item != "default_head", inventory.GetEquipped(item));
		}
		Assert.Equal(Singleton<TournamentManager>.Instance.NewGameTournamentLives, inventory.GetTournamentLives());
		// The boot-up count is kept in the save, so the same folder reads 1 after the first start
		// and 2 after the second.
		Assert.Equal(1, inventory.GetCount(InventoryManager.Count.Bootups));
		Assert.Contains("Analytics: Startup", log.ToString());
		Assert.Contains("Analytics: NewGame", log.ToString());
		Assert.DoesNotContain("Analytics: ContinuedGame", log.ToString());
		EngineHost.Quit();

		// A fresh capture keeps the second run's analytics apart from the first run's.
		log = Host.CaptureLog();
		Assert.True(Host.StartGame(save));
		inventory = Singleton<InventoryManager>.Instance;
		Assert.Equal(2, inventory.GetCount(InventoryManager.Count.Bootups));
		Assert.True(inventory.GetEquipped("default_body"));
		Assert.Contains("Analytics: ContinuedGame", log.ToString());
		Assert.DoesNotContain("Analytics: NewGame", log.ToString());
		Assert.Empty(EngineHost.Errors);
	}
}
