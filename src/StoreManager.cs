/*
 * Runs the armory screen. Start freezes the knight and sets it idle, records the default item for
 * each attach point, and builds one store entry per store-listed attachable item. It then loads
 * the currently owned items into activeAttachments. Equip keeps three records in step:
 * activeAttachments, InventoryManager's equipped flags, and the KnightInventory on the knight.
 * BuyItem either buys and equips, or shows a dialog saying why it can't. Update polls the
 * free-offers manager for earned coins every two seconds.
 */
using System.Collections.Generic;
using UnityEngine;

public class StoreManager : Singleton<StoreManager>
{
	public ScrollingPanel scrollingPanel;

	public GameObject armoryItem;
	public UILabel titleLabel;
	public UILabel descriptionLabel;
	public ArmoryBuyButton buyButton;
    public UILabel costLabel;
	public ArmoryEquipButton equipButton;
	public GameObject equippedObj;
	
	// sfx when you equip armor
	public AudioSet equipArmorSFX;
	// sfx when you equip shield/weapon
	public AudioSet equipWeaponSFX;
	
	public GameObject confirmationPrefab;
    public GameObject GetMoreNotesPrefab;
	
	public string defaultHeadItem;
	public string defaultBodyItem;
	public string defaultSwordItem;
	public string defaultShieldItem;

	public FreeOffersManager freeOffersManager;

	// member variables

	private KnightInventory knightInventory;

    /// <summary>
    /// Indexed by casting AttachPoint to int; each slot holds the item at that point, or null.
    /// </summary>
    private ItemDatabase.ItemInfo[] activeAttachments = new ItemDatabase.ItemInfo[5];

	/// <summary>
	/// Trail is given a null default, so unequipping a trail leaves the slot empty.
	/// </summary>
	private Dictionary<ItemDatabase.AttachPoint, ItemDatabase.ItemInfo> defaultItemMap =
		new Dictionary<ItemDatabase.AttachPoint, ItemDatabase.ItemInfo>();


	static readonly float POINT_REFRESH_DELAY = 2f;
	/// <summary>
	/// Starting at 0 makes the first Update check for coins at once, then every two seconds.
	/// </summary>
	float pointRefreshTimer = 0f;

	// member functions ////
	private void SpawnButtons()
	{

        string[] names = ItemDatabase.Instance.GetItemNames();
        for (int i = 0; i < names.Length; ++i)
        {
            ItemDatabase.ItemInfo availableItem = ItemDatabase.Instance.Get(names[i]);
            // Only items with a real attach point that are flagged for the store get an entry.
            if (availableItem.attachInfo != null &&
                availableItem.attachInfo.attachPoint != ItemDatabase.AttachPoint.None &&
                availableItem.attachInfo.includeInStore)
            {
                // Each entry is a copy of armoryItem under the panel, wired to the shared labels,
                // buttons and equipped icon.
                GameObject armObj = NGUITools.AddChild(scrollingPanel.gameObject, armoryItem);

                ArmoryFilter filter = armObj.GetComponentInChildren<ArmoryFilter>();
                ArmoryObject armor = armObj.GetComponentInChildren<ArmoryObject>();
                ScrollingPanelContents panelContent = armObj.GetComponentInChildren<ScrollingPanelContents>();
                panelContent.scrollingPanel = scrollingPanel;
                filter.SetUp(availableItem.attachInfo.attachPoint);
                armor.titleLabel = titleLabel;
                armor.descriptionLabel = descriptionLabel;
                armor.equipButtonParams = equipButton;
                armor.equippedIcon = equippedObj;
                armor.buyButtonParams = buyButton;
                armor.costLabel = costLabel;
                armor.scrollingPanel = scrollingPanel;
                armor.Item = availableItem;
                // The name is the database index with at least two digits, such as 7 → "07" or 12
                // → "12"; skipped items leave gaps.
                armObj.name = i.ToString("0#");

            }
        }

        // Entries are arranged, and the selection manager set up, only after every entry exists.
        scrollingPanel.ArrangeChildren();

        ArmorySelectionManager selectionManager = scrollingPanel.GetComponentInChildren<ArmorySelectionManager>();
        selectionManager.SetUp();
	}

    void Start() {
	    var knightObj = GameObject.Find("RunningKnight");
		if (knightObj != null) knightObj.GetComponent<KnightMotion>().Freeze();

		knightInventory = FindObjectOfType(typeof(KnightInventory)) as KnightInventory;
		
		var knightAnim = FindObjectOfType(typeof(KnightAnimation)) as KnightAnimation;
		if (knightAnim) {
			knightAnim.SetIdle();
		}

		defaultItemMap[ItemDatabase.AttachPoint.Head] = ItemDatabase.Instance.Get(defaultHeadItem);
		defaultItemMap[ItemDatabase.AttachPoint.Body] = ItemDatabase.Instance.Get(defaultBodyItem);
		defaultItemMap[ItemDatabase.AttachPoint.Weapon] = ItemDatabase.Instance.Get(defaultSwordItem);
		defaultItemMap[ItemDatabase.AttachPoint.Shield] = ItemDatabase.Instance.Get(defaultShieldItem);
		defaultItemMap[ItemDatabase.AttachPoint.Trail] = null;

		SpawnButtons();
		CreateAttachmentList();

        PlatformTools.Instance.RefreshEarnedPoints();
    }

    public void CreateAttachmentList() {

		var inventory = InventoryManager.Instance;

		var inventoryItems = inventory.GetOwnedItems();
		var database = ItemDatabase.Instance;
        // Entries whose value is true are placed by attach point; if two share a point, an error
        // is logged and the later one wins.
        foreach (var entry in inventoryItems) {
            if (entry.Value) {
                // if it's an owned item
                var item = database.Get(entry.Key);
                if (item != null && item.attachInfo != null) {
                    // and is attachable
                    var currItem = activeAttachments[(int)item.attachInfo.attachPoint];
                    if (currItem != null) {
                        Logger.Error(item.name + " is marked as equipped, conflicts with " + currItem.name);
                    }
                    activeAttachments[(int)item.attachInfo.attachPoint] = item;
                }
            }
        }
	}

    // called when inventory items are equipped for any reason
    public void AttachItem(string item) {
        var database = ItemDatabase.Instance;
        var itemInfo = database.Get(item);
        if (itemInfo != null && itemInfo.attachInfo != null) {
            // and is attachable
            activeAttachments[(int)itemInfo.attachInfo.attachPoint] = itemInfo;
        }
    }

    public void ClearAttachment(ItemDatabase.AttachPoint point) {
        activeAttachments[(int)point] = null;
    }

	void PlayEquipSound(string item)
	{
        var database = ItemDatabase.Instance;
        var itemInfo = database.Get(item);
        if (itemInfo != null && itemInfo.attachInfo != null) {
            // and is attachable
			if (itemInfo.attachInfo.attachPoint == ItemDatabase.AttachPoint.Shield ||
				itemInfo.attachInfo.attachPoint == ItemDatabase.AttachPoint.Weapon)
			{
				equipWeaponSFX.Play();
			}
			else
			{
				equipArmorSFX.Play();
			}
        }
	}

    /// <summary>
    /// A cost of -1 and tournament-exclusive items never buy. A failed purchase with a positive
    /// cost opens the get-more-notes dialog; every other failure shows a locked message.
    /// </summary>
    public void BuyItem(string item, int cost) {

        var itemInfo = Singleton<ItemDatabase>.Instance.Get(item);
        if (cost != -1 && !itemInfo.attachInfo.tournamentExclusive &&
            InventoryManager.Instance.BuyItem(item, cost))
        {
            Equip(item);

            // tell the achievement unlocker that we've bought an item, for the armor type owned achievment
            Singleton<AchievementUnlocker>.Instance.CheckNumberOfArmorTypesOwned(true);

			Analytics.LogEvent("Armory:Purchase:" + item);
			Analytics.LogEvent("Armory:BoughtSomething");

            // The count is read before it is incremented, so 0 means this is the first armory
            // purchase.
            var count = Singleton<InventoryManager>.Instance.GetCount(InventoryManager.Count.ArmoryPurchases);
            Singleton<InventoryManager>.Instance.IncrementCount(InventoryManager.Count.ArmoryPurchases);

            if (count == 0)
            {
                // The difference is divided by 60 and logged as minutes, so 900 becomes 15.
                var timeSinceInstallOrOfferUnlock = Utils.TimeSinceEpoch() - Singleton<InventoryManager>.Instance.GetOfferTimeStart();
                Analytics.LogEventWithValue("Armory:MinutesToFirstCoinPurchase", timeSinceInstallOrOfferUnlock / 60f);
            }
        } else if (cost > 0 && !itemInfo.attachInfo.tournamentExclusive) {
            GameObject confirmationBoxObj = Singleton<UIManager>.Instance.SpawnPrefab(GetMoreNotesPrefab);
            UIDialogBox confirmation = confirmationBoxObj.GetComponent<UIDialogBox>();
            Singleton<WindowManager>.Instance.ShowDialog(confirmation);
        } else {
            GameObject confirmationBoxObj = Singleton<UIManager>.Instance.SpawnPrefab(confirmationPrefab);
            UIConfirmationBox confirmation = confirmationBoxObj.GetComponent<UIConfirmationBox>();
            if (confirmation != null) {
                if (itemInfo.attachInfo.tournamentExclusive) {
                    confirmation.SetUp("StoreLockedTournamentMessage", "AcceptButton", null, null, null);
                    // The second SetUp adds a PlayTournamentNow button; an accept value of 1 loads
                    // the Tournament level.
                    confirmation.SetUp("StoreLockedTournamentMessage", "AcceptButton", "PlayTournamentNow", null, (int acceptValue) => {
                        if (acceptValue == 1) {
                            Singleton<GameProgression>.Instance.GoToLevel("Tournament");
                        }
                    });
                } else if (itemInfo.attachInfo.hatExclusive) {
                    confirmation.SetUp("UnlockHelmDescription", "AcceptButton", null, null, null);
                } else {
                    confirmation.SetUp("StoreLockedMessage", "AcceptButton", null, null, null);
                }
                Singleton<WindowManager>.Instance.ShowDialog(confirmation);
            }
        }
    }

	/// <summary>
	/// Selecting a different item swaps it into the slot. Selecting the equipped item unequips it
	/// and re-equips the default, unless it already is the default, in which case nothing happens.
	/// </summary>
	public void Equip(string item)
	{
		var itemInfo = Singleton<ItemDatabase>.Instance.Get(item);
		if (itemInfo != null && itemInfo.attachInfo != null) {
			string currEquipped = null;
			if (activeAttachments[(int)itemInfo.attachInfo.attachPoint] != null) {
				currEquipped = activeAttachments[(int)itemInfo.attachInfo.attachPoint].name;
			}

			if (currEquipped != itemInfo.name) {
				if (currEquipped != null) {
					// The old item's equipped flag is cleared before the slot is replaced, so only
					// one item per point stays flagged.
					Singleton<InventoryManager>.Instance.SetEquipped(currEquipped, false);
				}
                ClearAttachment(itemInfo.attachInfo.attachPoint);
                AttachItem(item);
				Singleton<InventoryManager>.Instance.SetEquipped(item, true);
				knightInventory.Equip(item);
				PlayEquipSound(item);
			}
			else {
				//unequip.  If we are unequipping, error check to see if our current item isn't the default item (unequipping default items doesn't make sense)
				var defaultItem = defaultItemMap[itemInfo.attachInfo.attachPoint];
				if (defaultItem != itemInfo)
				{
					Singleton<InventoryManager>.Instance.SetEquipped(item, false);
                    ClearAttachment(itemInfo.attachInfo.attachPoint);
					knightInventory.Unequip(item);
					// A null default (Trail) leaves the point empty after unequipping.
					if (defaultItem != null) {
                        AttachItem(defaultItem.name);
						Singleton<InventoryManager>.Instance.SetEquipped(defaultItem.name, true);
						knightInventory.Equip(defaultItem.name);
					}
				}
			}
		}
	}
	
	/// <summary>
	/// True only when the item is currently equipped and is the default for its attach point.
	/// </summary>
	public bool CheckIfDefault(string item) {
		var itemInfo = Singleton<ItemDatabase>.Instance.Get(item);
		var defaultItem = defaultItemMap[itemInfo.attachInfo.attachPoint];
		
		return (Singleton<InventoryManager>.Instance.GetEquipped(item) && defaultItem == itemInfo);
	}
	
	 void Update() {
         // Counts down by frame time and, on going below zero, checks for coins and restarts from
         // two seconds.
         pointRefreshTimer -= Time.deltaTime;
         if (pointRefreshTimer < 0f)
         {
             freeOffersManager.CheckForEarnedCoins(null, false);
             pointRefreshTimer = POINT_REFRESH_DELAY;
         }
	 }
}
