using UnityEngine;

/// <summary>
/// The armory's buy button: buys the selected row's item at its price through StoreManager.
/// </summary>
public class ArmoryBuyButton : MonoBehaviour {
	private ArmoryObject armoryObject;

	public void SetUp(ArmoryObject target) {
		armoryObject = target;
	}

	void OnClick() {
		if (!Singleton<ClickFocusManager>.Instance.ProposeClick(gameObject.collider)) {
			return;
		}
		ControllerClick();
	}

	public void ControllerClick() {
		if (armoryObject == null || armoryObject.Item == null) {
			return;
		}
		ItemDatabase.ItemInfo item = armoryObject.Item;
		// An item without a price can't be bought.
		int cost = item.priceInfo != null ? item.priceInfo.price : -1;
		Singleton<StoreManager>.Instance.BuyItem(item.name, cost);
		armoryObject.Refresh();
	}
}
