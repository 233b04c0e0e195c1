using UnityEngine;

/// <summary>
/// The title screen's menu. UpdateStatus refreshes what depends on the full-game unlock: the
/// unlock offer is shown only while the game is still locked.
/// </summary>
public class UIMainMenu : MonoBehaviour {
	public GameObject[] showWhenLocked;
	public GameObject[] showWhenUnlocked;

	void Start() {
		UpdateStatus();
	}

	public void UpdateStatus() {
		bool unlocked = Singleton<InventoryManager>.Instance.GetUnlockedFullGame();
		if (showWhenLocked != null) {
			for (int i = 0; i < showWhenLocked.Length; i++) {
				if (showWhenLocked[i]) {
					showWhenLocked[i].SetActive(!unlocked);
				}
			}
		}
		if (showWhenUnlocked != null) {
			for (int i = 0; i < showWhenUnlocked.Length; i++) {
				if (showWhenUnlocked[i]) {
					showWhenUnlocked[i].SetActive(unlocked);
				}
			}
		}
	}
}
