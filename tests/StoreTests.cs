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
		Assert.True(Singleton<WindowManager>.Instance.IsDialogTop(Object.FindObjectOfType<UICoinShoppe>()));
		Assert.Empty(EngineHost.Errors);
	}

	static UICoinShoppe OpenCoinShop() {
		StoreScenes.Armory a = StoreScenes.OpenArmory();
		a.Select("helm_horned");
		StoreScenes.Click(a.buy);
		return Object.FindObjectOfType<UICoinShoppe>();
	}

	[Fact]
	public void CoinShopListsThePacksAndAnUnpaidPurchaseAddsNoNotes() {
		StoreScenes.StartGame();
		var log = Host.CaptureLog();
		UICoinShoppe shop = OpenCoinShop();
		Assert.Equal(new[] { "$0.99", "$2.99", "$4.99" }, shop.skuLabels.Select(l => l.text));
		Assert.Equal(new[] { "1,000", "3,500", "7,500" }, shop.amountLabels.Select(l => l.text));
		Assert.All(shop.skuUnavailableObjects, o => Assert.False(o.activeSelf));
		Assert.All(shop.saleObjects, o => Assert.False(o.activeSelf));

		StoreScenes.Click(shop.skuParentObjects[1].GetComponentInChildren<UIDialogBoxButton>());
		Assert.Equal(0, Singleton<InventoryManager>.Instance.GetWallet());
		Assert.Contains("Purchase failed: notes_medium", log.ToString());
		Assert.True(Singleton<WindowManager>.Instance.IsDialogTop(shop));

		// Only a payment the test itself makes lets the pack through.
		Unibiller.MarkPaidForTest("notes_medium");
		StoreScenes.Click(shop.skuParentObjects[1].GetComponentInChildren<UIDialogBoxButton>());
		Assert.Equal(3500, Singleton<InventoryManager>.Instance.GetWallet());
		Assert.Equal("GotNotesFormat", StoreScenes.TopConfirmation().descriptionLabel.text);
		Assert.Empty(EngineHost.Errors);
	}

	[Fact]
	public void CoinShopSaysSoWhenBillingIsUnavailable() {
		StoreScenes.StartGame(billingReachable: false);
		UICoinShoppe shop = OpenCoinShop();
		Assert.All(shop.skuParentObjects, o => Assert.False(o.activeSelf));
		Assert.All(shop.skuUnavailableObjects, o => Assert.True(o.activeSelf));
		Assert.Empty(EngineHost.Errors);
	}
}
