using UnityEngine;

/// <summary>
/// An armory tab: selecting it shows only the rows for its attach point.
/// </summary>
public class ArmoryFilterButton : MonoBehaviour {
	public ItemDatabase.AttachPoint attachPoint;
	public ArmorySelectionManager selectionManager;
	public GameObject selectedIndicator;

	void OnClick() {
		if (!Singleton<ClickFocusManager>.Instance.ProposeClick(gameObject.collider)) {
			return;
		}
		ControllerSelect();
	}

	public void ControllerSelect() {
		if (selectionManager == null) {
			selectionManager = FindObjectOfType(typeof(ArmorySelectionManager)) as ArmorySelectionManager;
		}
		if (selectionManager != null) {
			selectionManager.SelectFilter(this);
		}
	}

	public void SetSelected(bool selected) {
		if (selectedIndicator != null) {
			selectedIndicator.SetActive(selected);
		}
	}
}
