using UnityEngine;

/// <summary>
/// One item row in the armory. When the row is selected, the store's shared detail widgets show
/// the item: its name and description, its price, the buy button while it is not owned, the equip
/// button once it is, and the equipped mark while it is worn.
/// </summary>
public class ArmoryObject : SetupSelectItem {
	public UISprite icon;
	public UILabel costLabel;
	public ArmoryEquipButton equipButtonParams;
	public ArmoryBuyButton buyButtonParams;
	public GameObject equippedIcon;

	private ItemDatabase.ItemInfo item;

	/// <summary>
	/// The item this row shows. Its name is the localization key of the title, and name +
	/// "Description" the key of the description.
	/// </summary>
	public ItemDatabase.ItemInfo Item {
		get { return item; }
		set {
			item = value;
			title = item.name;
			description = item.name + "Description";
			if (icon != null) {
				icon.spriteName = item.sprite;
			}
		}
	}

	protected override void Selected() {
		base.Selected();
		Refresh();
	}

	/// <summary>
	/// Shows this row's item in the detail widgets.
	/// </summary>
	public void Refresh() {
		if (item == null) {
			return;
		}
		InventoryManager inventory = Singleton<InventoryManager>.Instance;
		bool owned = inventory.GetOwned(item.name);
		if (costLabel != null) {
			costLabel.text = item.priceInfo != null ? Utils.FormatNumber(item.priceInfo.price) : string.Empty;
		}
		if (buyButtonParams != null) {
			buyButtonParams.SetUp(this);
			buyButtonParams.gameObject.SetActive(!owned);
		}
		if (equipButtonParams != null) {
			equipButtonParams.SetUp(this);
			equipButtonParams.gameObject.SetActive(owned);
		}
		if (equippedIcon != null) {
			equippedIcon.SetActive(owned && inventory.GetEquipped(item.name));
		}
	}
}
