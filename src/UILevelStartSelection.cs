using System.Collections;
using UnityEngine;

/// <summary>
/// One objective crest on the level-start screen. It shows the objective's crest (lit when the
/// objective is completed), can be picked when unlocked, and marks itself when selected; picking
/// it makes its objective the one the level is played for.
/// </summary>
public class UILevelStartSelection : MonoBehaviour {
	public UISprite crestSprite;
	public GameObject selectedIndicator;
	public GameObject lockedIndicator;
	public GameObject unlockFX;
	public UILevelStartSelectionManager manager;

	private ObjectivesManager.ObjectiveType objective;
	private bool unlocked;
	private bool selected;

	public bool Unlocked {
		get { return unlocked; }
	}

	public ObjectivesManager.ObjectiveType Objective {
		get { return objective; }
	}

	/// <summary>
	/// Shows the objective's crest. A selected crest becomes the selected objective.
	/// </summary>
	public void UpdateStatus(ObjectivesManager.ObjectiveType newObjective, bool completed, bool isUnlocked, bool isSelected) {
		objective = newObjective;
		unlocked = isUnlocked;
		if (crestSprite != null) {
			crestSprite.spriteName = Singleton<ObjectivesManager>.Instance.ObjectiveSpriteName(objective, completed, completed);
		}
		if (lockedIndicator != null) {
			lockedIndicator.SetActive(!unlocked);
		}
		SetSelected(isSelected);
		if (isSelected) {
			UILevelStartSelectionManager selectionManager = GetManager();
			if (selectionManager != null) {
				selectionManager.UpdateSelected(this);
			} else {
				Singleton<ObjectivesManager>.Instance.SelectedObjective = objective;
			}
		}
	}

	/// <summary>
	/// Shows the crest locked, then after delay seconds (real time) plays the unlock effect and
	/// shows it unlocked.
	/// </summary>
	public void StartCrestChange(ObjectivesManager.ObjectiveType newObjective, bool isSelected, float delay) {
		UpdateStatus(newObjective, false, false, isSelected);
		StartCoroutine(CrestChange(delay));
	}

	private IEnumerator CrestChange(float delay) {
		yield return StartCoroutine(Utils.WaitForSecondsRealTime(delay));
		if (unlockFX != null) {
			NGUITools.AddChild(gameObject, unlockFX);
		}
		UpdateStatus(objective, false, true, selected);
	}

	public void SetSelected(bool isSelected) {
		selected = isSelected;
		if (selectedIndicator != null) {
			selectedIndicator.SetActive(selected);
		}
	}

	void OnClick() {
		if (!unlocked) {
			return;
		}
		UILevelStartSelectionManager selectionManager = GetManager();
		if (selectionManager != null) {
			selectionManager.UpdateSelected(this);
		}
	}

	private UILevelStartSelectionManager GetManager() {
		if (manager == null) {
			manager = NGUITools.FindInParents<UILevelStartSelectionManager>(gameObject);
		}
		return manager;
	}
}
