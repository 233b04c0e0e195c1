/*
 * Boot coroutine. It snaps the camera in from black and waits one frame, then logs startup, counts
 * a bootup, and tells PlatformTools startup is complete before a sign-in. A new game starts when
 * default_body isn't owned; otherwise achievements are validated and the saved game continues.
 * Either way it ends at the title screen.
 */
using UnityEngine;
using System.Collections;

public class Startup : MonoBehaviour {

	// Use this for initialization
	IEnumerator Start () {
        Singleton<CameraTransitionController>.Instance.SnapFromBlack();

		// Everything below runs on the next frame, after the snap from black.
		yield return null;

        Analytics.LogEvent(Analytics.Event.Startup);

        var inventory = InventoryManager.Instance;
        Singleton<InventoryManager>.Instance.IncrementCount(InventoryManager.Count.Bootups);

        var platformTools = PlatformTools.Instance;
        platformTools.StartupComplete();
        platformTools.SignIn(false);

		if (!inventory.GetOwned("default_body"))  // First time running
        {
            Singleton<GameProgression>.Instance.NewGame();
            Analytics.LogEvent(Analytics.Event.NewGame);
        }
        else
        {
            Singleton<AchievementUnlocker>.Instance.ValidateAchievements();
            // Not a new install.
            Analytics.LogEvent(Analytics.Event.ContinuedGame);
            Singleton<GameProgression>.Instance.ContinueGame();
        }

        Singleton<GameProgression>.Instance.GoToTitle();
	}
}
