using System.Linq;
using UnityEngine;
using Xunit;

public class StoreTests {
	[Fact]
	public void ArmoryListsItemsByTabBuysWithNotesAndEquipsThePreviewKnight() {
		StoreScenes.StartGame();
		InventoryManager inventory = Singleton<InventoryManager>.Instance;
		inventory.AddNotes(500);
		StoreScenes.Armory a = StoreScenes.OpenArmory();

		Assert.True(a.knightAnimation.IsPlaying("idle"));
		Assert.Equal("500", a.wallet.text);
		a.affordable.gameObject.SetActive(true);
		Assert.Equal("5", a.affordable.amountLabel.text);
		// The first tab (Head) shows only head items, its first row selected.
		Assert.True(a.tabs[ItemDatabase.AttachPoint.Head].selectedIndicator.activeSelf);
		Assert.Equal(new[] { "default_head", "helm_feathered", "helm_secret", "helm_horned", "helm_goldblack", "helm_knightmare", "helm_champion" }, a.VisibleRows());
		Assert.Equal("default_head", a.store.titleLabel.text);

		StoreScenes.Click(a.tabs[ItemDatabase.AttachPoint.Body]);
		Assert.False(a.tabs[ItemDatabase.AttachPoint.Head].selectedIndicator.activeSelf);
		Assert.All(a.VisibleRows(), name => Assert.StartsWith(name == "default_body" ? "default" : "body", name));
		a.Select("body_chainmail");
		Assert.Equal("500", a.store.costLabel.text);
		Assert.True(a.buy.gameObject.activeSelf);
		Assert.False(a.equip.gameObject.activeSelf);

		StoreScenes.Click(a.buy);
		Assert.Equal(0, inventory.GetWallet());
		Assert.True(inventory.GetEquipped("body_chainmail"));
		Assert.False(inventory.GetEquipped("default_body"));
		Assert.Equal("body_chainmail", a.knight.GetEquipped(ItemDatabase.AttachPoint.Body));
		Assert.Equal(1, inventory.GetCount(InventoryManager.Count.ArmoryPurchases));
		Assert.True(a.equip.gameObject.activeSelf && a.store.equippedObj.activeSelf);
		Assert.Equal("0", a.wallet.text);

		// Selecting the worn item again takes it off: the slot's default goes back on.
		StoreScenes.Click(a.equip);
		Assert.False(inventory.GetEquipped("body_chainmail"));
		Assert.True(inventory.GetEquipped("default_body"));
		Assert.Equal("default_body", a.knight.GetEquipped(ItemDatabase.AttachPoint.Body));
		Assert.False(a.store.equippedObj.activeSelf);

		// Too few notes: nothing changes and the get-more-notes dialog says so.
		StoreScenes.Click(a.tabs[ItemDatabase.AttachPoint.Head]);
		a.Select("helm_horned");
		StoreScenes.Click(a.buy);
		Assert.False(inventory.GetOwned("helm_horned"));
		Assert.True(Singleton<WindowManager>.Instance.AnyDialogShowing());
		Assert.Empty(EngineHost.Errors);
	}
}
