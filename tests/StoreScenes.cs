/*
 * Builds, by hand, the Store scene and the dialog prefabs the store code spawns, for the store
 * tests to drive. Prefab creates objects under one inactive holder that is kept across scene
 * loads. StartGame resets that holder, boots with billing set up through Unibiller's test hooks,
 * and installs the confirm-box and mask prefabs in the UI singletons. OpenArmory registers a
 * builder for the Store scene that fills an Armory handle once the scene loads, then moves the
 * game there. Click, TopConfirmation and ButtonOf let tests press buttons and find the open
 * dialog.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// The store's scene and prefabs as the engine's scene files would hold them. Prefabs live under an
/// inactive holder, so they never run but their copies are active.
/// </summary>
static class StoreScenes {
	/// <summary>
	/// Holder for every prefab. It is null until the first Prefab call after each StartGame.
	/// </summary>
	public static GameObject Prefabs;

	public static GameObject Prefab(string name) {
		// Created lazily and made inactive before any child is added, so no prefab component ever
		// runs. DontDestroyOnLoad keeps the holder through the Title-to-Store load.
		if (Prefabs == null) {
			Prefabs = new GameObject("Prefabs");
			Prefabs.SetActive(false);
			UnityEngine.Object.DontDestroyOnLoad(Prefabs);
		}
		return Host.Child(Prefabs, name);
	}

	public static UILabel Label(GameObject parent, string name) {
		return Host.Child(parent, name).AddComponent<UILabel>();
	}

	/// <summary>
	/// Only adds a collider so the object can be clicked. The behaviour comes from whatever
	/// components the caller adds.
	/// </summary>
	public static GameObject Button(GameObject parent, string name) {
		return Host.Child(parent, name).AddComponent<BoxCollider>().gameObject;
	}

	/// <summary>Boots a fresh game to the Title scene with billing forgetting every payment.</summary>
	public static void StartGame(bool billingReachable = true, string paidBeforeInstall = null) {
		// Dropped so that prefabs built for an earlier game are not reused. The old holder is not
		// destroyed here.
		Prefabs = null;
		if (!Host.StartGame(Host.NewSaveFolder(), () => {
			// Runs as part of boot, so the billing state is set up together with the game.
			// MarkPaidForTest then records one SKU as already paid.
			Unibiller.RestartForTest(billingReachable);
			if (paidBeforeInstall != null) {
				Unibiller.MarkPaidForTest(paidBeforeInstall);
			}
		})) {
			// Any failure to reach the Title scene ends the test here.
			throw new Exception("Title not reached");
		}
		// Waits, for at most 600 host steps, for any scene load still in progress after Title.
		EngineHost.RunUntil(() => !Singleton<GameProgression>.Instance.LoadInProgress(), 600);
		// Installed after loading finishes, on the singletons of the loaded game.
		Singleton<UIManager>.Instance.confirmBoxPrefab = ConfirmBoxPrefab();
		GameObject mask = Prefab("Mask");
		mask.AddComponent<UIPanel>();
		Singleton<WindowManager>.Instance.uiMaskPrefab = mask;
	}

	/// <summary>A click as the UI camera sends it, after the click delay.</summary>
	public static void Click(Component target) {
		EngineHost.RunSeconds(0.25f);
		// RequireReceiver turns a target with no OnClick handler into an error instead of a silent
		// no-op.
		target.gameObject.SendMessage("OnClick", SendMessageOptions.RequireReceiver);
		// One frame after the click lets any response that happens on the next update appear
		// before the test asserts.
		EngineHost.RunFrame();
	}

	public static GameObject ConfirmBoxPrefab() {
		GameObject box = Prefab("ConfirmBox");
		box.AddComponent<UIPanel>();
		UIConfirmationBox confirm = box.AddComponent<UIConfirmationBox>();
		confirm.descriptionLabel = Label(box, "Description");
		confirm.titleLabel = Label(box, "Title");
		// The title and its label are the same object here.
		confirm.title = confirm.titleLabel.gameObject;
		confirm.acceptButton1 = Button(box, "Accept");
		confirm.acceptLabel = Label(confirm.acceptButton1, "Label");
		confirm.acceptButton2 = Button(box, "Accept2");
		confirm.accept2Label = Label(confirm.acceptButton2, "Label");
		return box;
	}

	/// <summary>The top dialog, when it is a confirmation box.</summary>
	public static UIConfirmationBox TopConfirmation() {
		// Returns the first box the WindowManager reports as top. It returns null when none is,
		// including when the top dialog is something other than a confirmation box.
		foreach (UIConfirmationBox box in UnityEngine.Object.FindObjectsOfType<UIConfirmationBox>()) {
			if (Singleton<WindowManager>.Instance.IsDialogTop(box)) {
				return box;
			}
		}
		return null;
	}

	public static UIDialogBoxButton DialogButton(UIDialogBox dialog, string name, int value) {
		UIDialogBoxButton button = Button(dialog.gameObject, name).AddComponent<UIDialogBoxButton>();
		button.dialogBox = dialog;
		// acceptValue tags the button, and ButtonOf looks buttons up by it. The prefabs below
		// number their buttons 0, 1 and so on, in order.
		button.acceptValue = value;
		return button;
	}

	/// <summary>The coin shop: the three note packs, each with its price, amount, sale mark and buy button.</summary>
	public static GameObject CoinShopPrefab() {
		GameObject shopObj = Prefab("CoinShop");
		shopObj.AddComponent<UIPanel>();
		UICoinShoppe shop = shopObj.AddComponent<UICoinShoppe>();
		shop.skus = new[] { PurchaseManager.SKUType.NotesSmall, PurchaseManager.SKUType.NotesMedium, PurchaseManager.SKUType.NotesLarge };
		// The arrays are filled in parallel: index i of each one belongs to the SKU at
		// shop.skus[i].
		int n = shop.skus.Length;
		shop.skuLabels = new UILabel[n];
		shop.amountLabels = new UILabel[n];
		shop.skuUnavailableObjects = new GameObject[n];
		shop.skuParentObjects = new GameObject[n];
		shop.saleObjects = new GameObject[n];
		for (int i = 0; i < n; i++) {
			GameObject pack = Host.Child(shopObj, "Pack" + i);
			shop.skuParentObjects[i] = pack;
			shop.skuLabels[i] = Label(pack, "Price");
			shop.amountLabels[i] = Label(pack, "Amount");
			shop.saleObjects[i] = Host.Child(pack, "Sale");
			// The unavailable marker hangs off the shop rather than the pack. That way it stays
			// visible while the packs are hidden for unreachable billing.
			shop.skuUnavailableObjects[i] = Host.Child(shopObj, "Unavailable" + i);
			// Buy button i carries value i and is moved under its pack, so it goes away whenever
			// the pack is hidden.
			DialogButton(shop, "Buy" + i, i).transform.parent = pack.transform;
		}
		// Close gets the value after the last pack, which with three packs is 3.
		DialogButton(shop, "Close", n);
		return shopObj;
	}

	/// <summary>The full-game unlock screen, with its accept (0) and cancel (1) buttons.</summary>
	public static GameObject UnlockScreenPrefab() {
		GameObject obj = Prefab("UnlockFullGame");
		obj.AddComponent<UIPanel>();
		UIUnlockFullGameScreen screen = obj.AddComponent<UIUnlockFullGameScreen>();
		screen.countdownTimerLabel = Label(obj, "Countdown");
		screen.specialOfferObjects = new[] { Host.Child(obj, "Special") };
		screen.acceptButtonArt = Host.Child(obj, "AcceptArt").AddComponent<UISprite>();
		screen.currentPriceLabel = Label(obj, "Price");
		screen.percentOffLabel = Label(obj, "PercentOff");
		screen.fullPriceLabel = Label(obj, "FullPrice");
		screen.awardDescriptionLabel = Label(obj, "Award");
		screen.movieVersion = Host.Child(obj, "Movie");
		screen.slideshowVersion = Host.Child(obj, "Slideshow");
		screen.slideshowTexture = Host.Child(screen.slideshowVersion, "Picture").AddComponent<UITexture>();
		// Two pictures with 3 s between them give the slideshow something to switch to.
		screen.slideshowTextures = new[] { new Texture2D(1, 1), new Texture2D(1, 1) };
		screen.slideshowTimeBetweenPictures = 3f;
		DialogButton(screen, "Accept", 0);
		DialogButton(screen, "Cancel", 1);
		return obj;
	}

	/// <summary>The last-chance offer, with its buy (0) and no-thanks (1) buttons.</summary>
	public static GameObject LastChancePrefab() {
		GameObject obj = Prefab("LastChance");
		obj.AddComponent<UIPanel>();
		UIUnlockLastChanceScreen screen = obj.AddComponent<UIUnlockLastChanceScreen>();
		screen.acceptButtonArt = Host.Child(obj, "AcceptArt").AddComponent<UISprite>();
		screen.currentPriceLabel = Label(obj, "Price");
		screen.percentOffLabel = Label(obj, "PercentOff");
		screen.fullPriceLabel = Label(obj, "FullPrice");
		screen.awardDescriptionLabel = Label(obj, "Award");
		screen.slideshowTexture = Host.Child(obj, "Picture").AddComponent<UITexture>();
		// The last-chance screen gets a single picture.
		screen.slideshowTextures = new[] { new Texture2D(1, 1) };
		screen.slideshowTimeBetweenPictures = 3f;
		DialogButton(screen, "Accept", 0);
		DialogButton(screen, "NoThanks", 1);
		return obj;
	}

	public static UIDialogBoxButton ButtonOf(UIDialogBox dialog, int value) {
		// Searches inactive children too. First throws if no button carries the value.
		return dialog.GetComponentsInChildren<UIDialogBoxButton>(true).First(b => b.acceptValue == value);
	}

	public class Armory {
		public StoreManager store;
		public ScrollingPanel list;
		public Dictionary<ItemDatabase.AttachPoint, ArmoryFilterButton> tabs = new Dictionary<ItemDatabase.AttachPoint, ArmoryFilterButton>();
		public ArmoryBuyButton buy;
		public ArmoryEquipButton equip;
		public FocusableStoreButton storeButton;
		public FocusableStoreTab tabsHeader;
		public KnightInventory knight;
		public Animation knightAnimation;
		public UILabel wallet;
		public ShowNumberPurchaseableItems affordable;

		/// <summary>
		/// Only active rows count, so rows filtered out by the current tab are left out. The result
		/// keeps list order.
		/// </summary>
		public string[] VisibleRows() {
			return list.GetComponentsInChildren<ArmoryObject>(false).Select(r => r.Item.name).ToArray();
		}

		/// <summary>The list snapped to the row, as a drag ending on it does.</summary>
		public void Select(string item) {
			// Searches inactive rows as well and throws if no row has the item name. The frame
			// after the call lets the selection reach the details.
			list.SelectChild(list.GetComponentsInChildren<ArmoryObject>(true).First(r => r.Item.name == item).gameObject, true);
			EngineHost.RunFrame();
		}
	}

	/// <summary>
	/// Goes to the Store scene: the preview knight, the item list with its tabs, the shared detail
	/// widgets, the wallet and the StoreManager.
	/// </summary>
	public static Armory OpenArmory() {
		Armory a = new Armory();
		// The row template the StoreManager copies for each item. It has a collider for taps,
		// selectable scrolling content, filtering by tab and an icon sprite.
		GameObject row = Prefab("ArmoryItem");
		row.AddComponent<BoxCollider>();
		row.AddComponent<ScrollingPanelContents>().includeAsSelectableChild = true;
		row.AddComponent<ArmoryFilter>();
		row.AddComponent<ArmoryObject>().icon = row.AddComponent<UISprite>();
		// These prefabs are built now, under the persistent holder. The scene builder only links
		// them.
		GameObject moreNotes = CoinShopPrefab();
		GameObject confirm = ConfirmBoxPrefab();

		// The builder runs when the Store scene loads, not now. Every field of the Armory handle
		// therefore stays null until GoToStore has finished.
		EngineHost.RegisterScene("Store", () => {
			GameObject knight = new GameObject("Knight");
			a.knight = knight.AddComponent<KnightInventory>();
			a.knightAnimation = Host.Child(knight, "Model").AddComponent<Animation>();
			knight.AddComponent<KnightAnimation>().idleAnimation = new AnimationClip { name = "idle" };

			GameObject ui = new GameObject("UI Root");
			ui.AddComponent<UIPanel>();
			GameObject listObj = Host.Child(ui, "List");
			a.list = listObj.AddComponent<ScrollingPanel>();
			a.list.scrollVertical = true;
			a.list.applyConstraint = ScrollingPanel.ConstraintType.SnapToChildren;
			a.list.informChildrenOfSelection = true;
			// Rows are laid out 100 units apart. The store test expects the scroll offset to
			// settle at minus a selected row's local y.
			a.list.autoArrangeDistanceBetweenChildren = -100f;
			a.list.useSpring = true;
			a.list.springAmount = 8f;
			ArmorySelectionManager selection = listObj.AddComponent<ArmorySelectionManager>();
			List<ArmoryFilterButton> tabs = new List<ArmoryFilterButton>();
			// One tab per attach point, in the order Head, Body, Weapon, Shield, Trail. Each tab
			// gets the selection manager, its own selected marker and a focus target.
			foreach (ItemDatabase.AttachPoint point in new[] { ItemDatabase.AttachPoint.Head, ItemDatabase.AttachPoint.Body, ItemDatabase.AttachPoint.Weapon, ItemDatabase.AttachPoint.Shield, ItemDatabase.AttachPoint.Trail }) {
				ArmoryFilterButton tab = Button(ui, "Tab" + point).AddComponent<ArmoryFilterButton>();
				tab.attachPoint = point;
				tab.selectionManager = selection;
				tab.selectedIndicator = Host.Child(tab.gameObject, "Selected");
				tab.gameObject.AddComponent<FocusableStoreTab>();
				tabs.Add(tab);
				a.tabs[point] = tab;
			}
			selection.filterButtons = tabs.ToArray();

			GameObject storeObj = new GameObject("Store");
			a.store = storeObj.AddComponent<StoreManager>();
			a.store.scrollingPanel = a.list;
			a.store.armoryItem = row;
			a.store.titleLabel = Label(ui, "Title");
			a.store.descriptionLabel = Label(ui, "Description");
			a.store.costLabel = Label(ui, "Cost");
			a.buy = Button(ui, "Buy").AddComponent<ArmoryBuyButton>();
			a.equip = Button(ui, "Equip").AddComponent<ArmoryEquipButton>();
			a.storeButton = Host.Child(ui, "ControllerButton").AddComponent<FocusableStoreButton>();
			// The controller button drives whichever of buy or equip applies. The buy button's
			// sprite shows its focus look, which a test reads.
			a.storeButton.buyButton = a.buy;
			a.storeButton.equipButton = a.equip;
			a.storeButton.focusSpriteBuy = a.buy.gameObject.AddComponent<UISprite>();
			a.tabsHeader = Host.Child(ui, "TabsHeader").AddComponent<FocusableStoreTab>();
			a.tabsHeader.selectionManager = selection;
			a.store.buyButton = a.buy;
			a.store.equipButton = a.equip;
			a.store.equippedObj = Host.Child(ui, "Equipped");
			a.store.GetMoreNotesPrefab = moreNotes;
			a.store.confirmationPrefab = confirm;
			a.store.defaultHeadItem = "default_head";
			a.store.defaultBodyItem = "default_body";
			a.store.defaultSwordItem = "default_sword";
			a.store.defaultShieldItem = "default_shield";
			// Defaults are named for head, body, sword and shield only. With no trail default,
			// removing a trail leaves that slot empty.
			a.store.freeOffersManager = storeObj.AddComponent<FreeOffersManager>();

			ShowMoneyAmount money = Host.Child(ui, "Wallet").AddComponent<ShowMoneyAmount>();
			money.label = a.wallet = Label(money.gameObject, "Amount");
			GameObject badge = Host.Child(ui, "Badge");
			// Inactive, so the purchasable-count badge does nothing until a test turns it on and
			// reads it.
			badge.SetActive(false);
			a.affordable = badge.AddComponent<ShowNumberPurchaseableItems>();
			a.affordable.amountLabel = Label(badge, "Count");
			a.affordable.notificationIcon = Host.Child(badge, "Icon");
		});
		Singleton<GameProgression>.Instance.GoToStore();
		// Waits until the Store scene is loaded and no load is still running, again bounded at 600
		// steps.
		EngineHost.RunUntil(() => Application.loadedLevelName == "Store" && !Singleton<GameProgression>.Instance.LoadInProgress(), 600);
		// Three more frames pass before the handle is returned, so the list and details are built
		// when tests read them.
		EngineHost.RunFrames(3);
		return a;
	}
}
