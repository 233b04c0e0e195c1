/*
 * Drives the armory and the notes economy through the hand-built Store scene. Each test boots a
 * fresh game, adds a set number of notes and opens the armory. It then presses tabs, rows and
 * buttons as a player would and checks the inventory singleton, the preview knight and the labels.
 * Note amounts are chosen to equal the cost of what gets bought, so the wallet ends at 0 and a
 * further buy opens the coin shop.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class StoreTests {
	[Fact]
	public void ArmoryListsItemsByTabBuysWithNotesAndEquipsThePreviewKnight() {
		StoreScenes.StartGame();
		InventoryManager inventory = Singleton<InventoryManager>.Instance;
		// 500 notes matches body_chainmail's price, so one buy empties the wallet.
		inventory.AddNotes(500);
		StoreScenes.Armory a = StoreScenes.OpenArmory();

		Assert.True(a.knightAnimation.IsPlaying("idle"));
		Assert.Equal("500", a.wallet.text);
		// The badge is switched on only now, with the armory already built. For 500 notes it
		// counts 5 affordable items.
		a.affordable.gameObject.SetActive(true);
		Assert.Equal("5", a.affordable.amountLabel.text);
		// The first tab (Head) shows only head items, its first row selected.
		Assert.True(a.tabs[ItemDatabase.AttachPoint.Head].selectedIndicator.activeSelf);
		Assert.Equal(new[] { "default_head", "helm_feathered", "helm_secret", "helm_horned", "helm_goldblack", "helm_knightmare", "helm_champion" }, a.VisibleRows());
		Assert.Equal("default_head", a.store.titleLabel.text);

		StoreScenes.Click(a.tabs[ItemDatabase.AttachPoint.Body]);
		// The Body tab hides other slots' rows. Its default is the one row not named body_….
		Assert.All(a.VisibleRows(), name => Assert.StartsWith(name == "default_body" ? "default" : "body", name));
		// A tap on a row selects it: the list scrolls to it and the details show it.
		ArmoryObject chainmail = a.list.GetComponentsInChildren<ArmoryObject>().First(r => r.Item.name == "body_chainmail");
		StoreScenes.Click(chainmail);
		// Two seconds let the list's spring settle on the row before the offset is compared to one
		// decimal place.
		EngineHost.RunSeconds(2f);
		Assert.Same(chainmail.gameObject, a.list.SelectedChild);
		Assert.Equal(-chainmail.transform.localPosition.y, a.list.ScrollOffset.y, 1);
		Assert.Equal("body_chainmail", a.store.titleLabel.text);
		Assert.Equal("500", a.store.costLabel.text);
		Assert.True(a.buy.gameObject.activeSelf);

		StoreScenes.Click(a.buy);
		// Buying equips the item at once and spends the full 500.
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
		// With 0 notes left, buying helm_horned cannot go through.
		a.Select("helm_horned");
		StoreScenes.Click(a.buy);
		Assert.False(inventory.GetOwned("helm_horned"));
		Assert.True(Singleton<WindowManager>.Instance.IsDialogTop(Object.FindObjectOfType<UICoinShoppe>()));
		Assert.Empty(EngineHost.Errors);
	}

	/// <summary>
	/// Reaches the coin shop the way a player does. A fresh game holds no notes, so buying
	/// helm_horned opens the get-more-notes dialog.
	/// </summary>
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
		// Prices and amounts follow the order of the shop's SKUs: small, medium, large.
		Assert.Equal(new[] { "$0.99", "$2.99", "$4.99" }, shop.skuLabels.Select(l => l.text));
		Assert.Equal(new[] { "1,000", "3,500", "7,500" }, shop.amountLabels.Select(l => l.text));
		Assert.All(shop.skuUnavailableObjects, o => Assert.False(o.activeSelf));
		Assert.All(shop.saleObjects, o => Assert.False(o.activeSelf));

		// Pack 1 is notes_medium. Billing remembers no payment, so this purchase fails and the
		// shop stays on top.
		StoreScenes.Click(shop.skuParentObjects[1].GetComponentInChildren<UIDialogBoxButton>());
		Assert.Equal(0, Singleton<InventoryManager>.Instance.GetWallet());
		Assert.Contains("Purchase failed: notes_medium", log.ToString());
		Assert.True(Singleton<WindowManager>.Instance.IsDialogTop(shop));

		// Only a payment the test itself makes lets the pack through.
		Unibiller.MarkPaidForTest("notes_medium");
		StoreScenes.Click(shop.skuParentObjects[1].GetComponentInChildren<UIDialogBoxButton>());
		// After the marked payment, the same click adds the medium pack's 3,500 notes and opens a
		// confirmation on top.
		Assert.Equal(3500, Singleton<InventoryManager>.Instance.GetWallet());
		Assert.Equal("GotNotesFormat", StoreScenes.TopConfirmation().descriptionLabel.text);
		Assert.Empty(EngineHost.Errors);
	}

	[Fact]
	public void CoinShopSaysSoWhenBillingIsUnavailable() {
		StoreScenes.StartGame(billingReachable: false);
		UICoinShoppe shop = OpenCoinShop();
		// With billing unreachable, every pack is hidden and its unavailable marker is shown
		// instead.
		Assert.All(shop.skuParentObjects, o => Assert.False(o.activeSelf));
		Assert.All(shop.skuUnavailableObjects, o => Assert.True(o.activeSelf));
		Assert.Empty(EngineHost.Errors);
	}

	[Fact]
	public void LockedItemsAreRefusedWithTheirReason() {
		StoreScenes.StartGame();
		InventoryManager inventory = Singleton<InventoryManager>.Instance;
		inventory.AddNotes(5000);
		StoreScenes.Armory a = StoreScenes.OpenArmory();
		// Each locked helm is paired with the description its refusal shows. Only the tournament
		// helm's box shows a second accept button.
		foreach (var locked in new[] { ("helm_champion", "StoreLockedTournamentMessage"), ("helm_secret", "UnlockHelmDescription"), ("helm_goldblack", "StoreLockedMessage") }) {
			a.Select(locked.Item1);
			StoreScenes.Click(a.buy);
			UIConfirmationBox box = StoreScenes.TopConfirmation();
			Assert.Equal(locked.Item2, box.descriptionLabel.text);
			Assert.Equal(locked.Item1 == "helm_champion", box.acceptButton2.activeSelf);
			Assert.False(inventory.GetOwned(locked.Item1));
			// Each box is closed first, so the next refusal is the top confirmation.
			box.Accept(0);
			EngineHost.RunFrame();
		}
		// The 5000 notes never drop, because no locked item is bought or counted.
		Assert.Equal(5000, inventory.GetWallet());
		Assert.Equal(0, inventory.GetCount(InventoryManager.Count.ArmoryPurchases));
		Assert.Empty(EngineHost.Errors);
	}

	[Fact]
	public void ThirdBoughtItemUnlocksTheArmorAchievementAndDefaultsStayOnWhileTheTrailComesOff() {
		StoreScenes.StartGame();
		InventoryManager inventory = Singleton<InventoryManager>.Instance;
		// 900 notes is the total of helm_horned, trail_red and weapon_broadsword, so the wallet
		// reaches 0 after the third buy.
		inventory.AddNotes(900);
		StoreScenes.Armory a = StoreScenes.OpenArmory();
		// The default helm replaces the feathered one, and once worn it can't be taken off.
		a.Select("default_head");
		// The first press puts the default helm on, and the second press must leave it on.
		StoreScenes.Click(a.equip);
		StoreScenes.Click(a.equip);
		Assert.True(inventory.GetEquipped("default_head"));
		Assert.False(inventory.GetEquipped("helm_feathered"));
		Assert.Equal("default_head", a.knight.GetEquipped(ItemDatabase.AttachPoint.Head));

		foreach (var bought in new[] { (ItemDatabase.AttachPoint.Head, "helm_horned"), (ItemDatabase.AttachPoint.Trail, "trail_red"), (ItemDatabase.AttachPoint.Weapon, "weapon_broadsword") }) {
			StoreScenes.Click(a.tabs[bought.Item1]);
			a.Select(bought.Item2);
			StoreScenes.Click(a.buy);
			Assert.True(inventory.GetEquipped(bought.Item2));
			// The achievement is still off after the first two buys and turns on with the third.
			Assert.Equal(bought.Item2 == "weapon_broadsword", Singleton<AchievementUnlocker>.Instance.IsUnlocked(AchievementUnlocker.ARMOR_BOUGHT_3));
		}
		Assert.Equal(0, inventory.GetWallet());
		a.affordable.gameObject.SetActive(true);
		// With no notes, the badge shows no count and hides its icon.
		Assert.Equal(string.Empty, a.affordable.amountLabel.text);
		Assert.False(a.affordable.notificationIcon.activeSelf);

		// The trail has no default: taking it off leaves the slot empty.
		StoreScenes.Click(a.tabs[ItemDatabase.AttachPoint.Trail]);
		a.Select("trail_red");
		StoreScenes.Click(a.equip);
		Assert.False(inventory.GetEquipped("trail_red"));
		Assert.False(inventory.GetEquipped("trail_blue"));
		Assert.Null(a.knight.GetEquipped(ItemDatabase.AttachPoint.Trail));
		// Unequipping does not change the purchase count, which stays at the three buys.
		Assert.Equal(3, inventory.GetCount(InventoryManager.Count.ArmoryPurchases));
		Assert.Empty(EngineHost.Errors);
	}

	[Fact]
	public void ControllerFocusSelectsTabsAndTheStoreButtonBuysThenEquips() {
		StoreScenes.StartGame();
		InventoryManager inventory = Singleton<InventoryManager>.Instance;
		// 450 notes is exactly shield_tower's price.
		inventory.AddNotes(450);
		StoreScenes.Armory a = StoreScenes.OpenArmory();
		Focusable shieldTab = a.tabs[ItemDatabase.AttachPoint.Shield].GetComponent<Focusable>();
		// Focusing a tab selects it like a click would: the Shield tab, showing its first row,
		// default_shield.
		shieldTab.Focus(Focusable.Direction.Left);
		Assert.True(a.tabs[ItemDatabase.AttachPoint.Shield].selectedIndicator.activeSelf);
		Assert.Equal("default_shield", a.store.titleLabel.text);
		// Focus arriving on the tab row goes on to the selected tab.
		shieldTab.Defocus(Focusable.Direction.Left);
		a.tabsHeader.Focus(Focusable.Direction.Down);
		Assert.True(shieldTab.Focused);
		Assert.False(a.tabsHeader.Focused);

		a.Select("shield_tower");
		// With an unowned item selected, the store button takes its buy look, buttonGreen.
		a.storeButton.Focus(Focusable.Direction.None);
		Assert.Equal("buttonGreen", a.storeButton.focusSpriteBuy.spriteName);
		// The first Clicked buys and equips the shield. The second acts as equip and takes it off,
		// which puts default_shield back on.
		a.storeButton.Clicked();
		Assert.True(inventory.GetEquipped("shield_tower"));
		Assert.Equal(0, inventory.GetWallet());
		a.storeButton.Clicked();
		Assert.False(inventory.GetEquipped("shield_tower"));
		Assert.True(inventory.GetEquipped("default_shield"));
		Assert.Empty(EngineHost.Errors);
	}
}
