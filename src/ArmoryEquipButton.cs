using UnityEngine;

/// <summary>
/// The armory's equip button: puts on (or, when worn, takes off) the selected row's item through
/// StoreManager.
/// </summary>
public class ArmoryEquipButton : MonoBehaviour {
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
		Singleton<StoreManager>.Instance.Equip(armoryObject.Item.name);
		armoryObject.Refresh();
	}
}
