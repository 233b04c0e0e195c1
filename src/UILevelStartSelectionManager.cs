using UnityEngine;

/// <summary>
/// Keeps one objective crest selected on the level-start screen, and makes its objective the
/// selected objective.
/// </summary>
public class UILevelStartSelectionManager : MonoBehaviour {
	public UILevelStartSelection[] selections;

	public void UpdateSelected(UILevelStartSelection selection) {
		UILevelStartSelection[] all = selections;
		if (all == null || all.Length == 0) {
			all = GetComponentsInChildren<UILevelStartSelection>(true);
		}
		for (int i = 0; i < all.Length; i++) {
			if (all[i] != null) {
				all[i].SetSelected(all[i] == selection);
			}
		}
		Singleton<ObjectivesManager>.Instance.SelectedObjective = selection.Objective;
	}
}
