using UnityEngine;

/// <summary>
/// Sits on the armory's scrolling panel and keeps one tab selected: the rows of the selected tab's
/// attach point are shown, the others hidden, and the list is laid out again.
/// </summary>
public class ArmorySelectionManager : MonoBehaviour {
	public ArmoryFilterButton[] filterButtons;

	private ArmoryFilterButton currentFilter;

	/// <summary>
	/// Selects the first tab, once the rows are in place.
	/// </summary>
	public void SetUp() {
		if (filterButtons == null || filterButtons.Length == 0) {
			Object[] found = FindObjectsOfType(typeof(ArmoryFilterButton));
			filterButtons = new ArmoryFilterButton[found.Length];
			for (int i = 0; i < found.Length; i++) {
				filterButtons[i] = (ArmoryFilterButton)found[i];
			}
		}
		if (filterButtons.Length > 0) {
			SelectFilter(filterButtons[0]);
		}
	}

	public ArmoryFilterButton GetCurrentFilter() {
		return currentFilter;
	}

	public void SelectFilter(ArmoryFilterButton filter) {
		currentFilter = filter;
		for (int i = 0; filterButtons != null && i < filterButtons.Length; i++) {
			if (filterButtons[i] != null) {
				filterButtons[i].SetSelected(filterButtons[i] == filter);
			}
		}
		ScrollingPanel panel = NGUITools.FindInParents<ScrollingPanel>(gameObject);
		if (panel == null) {
			return;
		}
		ArmoryFilter[] rows = panel.GetComponentsInChildren<ArmoryFilter>(true);
		for (int i = 0; i < rows.Length; i++) {
			// The row is the panel's child that holds the filter.
			Transform row = rows[i].transform;
			while (row.parent != null && row.parent != panel.transform) {
				row = row.parent;
			}
			row.gameObject.SetActive(rows[i].AttachPoint == filter.attachPoint);
		}
		panel.ArrangeChildren();
	}
}
