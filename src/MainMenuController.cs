/*
 * Spawns the main menu and starts quality sampling on start, stops that sampling on disable, and
 * checks for a daily reward every frame.
 */
using UnityEngine;

public class MainMenuController : MonoBehaviour {
	/******************************************************************************
  * attributes
  ******************************************************************************/
	public GameObject mainMenuPrefab;
	
	/******************************************************************************
  * spawn menu
  ******************************************************************************/
	void Start() {
		Singleton<UIManager>.Instance.SpawnPrefab(mainMenuPrefab);
		
		// Sampling starts only if the device has none yet and none is already running.
		if (!Singleton<QualityControlManager>.Instance.HasDeviceSampling && !Singleton<QualityControlManager>.Instance.IsSampling) {
			Singleton<QualityControlManager>.Instance.StartSampling();
		}
	}

	void OnDisable() {
		if(Singleton<QualityControlManager>.Instance.IsSampling) {
			Singleton<QualityControlManager>.Instance.StopSampling();
		}
	}

	/******************************************************************************
  * Check for daily
  ******************************************************************************/
	void Update() {
		GameProgression progression = Singleton<GameProgression>.Instance;
		
		// The check is skipped while a load is in progress. When a reward is due, it is given with
		// a null argument.
		if (!progression.LoadInProgress() && Singleton<DailyRewardManager>.Instance.CheckForDailyReward()) {
			Singleton<DailyRewardManager>.Instance.GiveRewardAndNotify(null);
		}
	}
}
