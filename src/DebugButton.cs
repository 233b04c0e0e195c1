/*
 * Debug button whose configured action either wipes saved state and quits, unlocks every level, or
 * opens a cheat menu after repeated clicks. Outside debug builds only cheat-menu buttons survive
 * Awake, so the hidden menu can still be reached in release builds.
 */
using UnityEngine;
using System.Collections;

public class DebugButton : MonoBehaviour
{
    public enum Action
    {
        reset,
        unlockAll,
        cheatMenu
    }
    
    public Action action;
    /// <summary>
    /// Counts cheat-menu clicks toward the threshold and goes back to zero when the menu opens.
    /// </summary>
    private int clickCount = 0;

    public GameObject cheatMenuPrefab;

    void Awake()
    {
        if(!Debug.isDebugBuild && action != Action.cheatMenu)
        {
            Object.Destroy(gameObject);
        }
    }

    void OnClick()
    {
        // A refused click does nothing and does not count toward the cheat menu.
        if (!Singleton<ClickFocusManager>.Instance.ProposeClick(gameObject.collider))
        {
            return;
        }

        if (action == Action.reset)
        {
            //Who knows how Unity will take this, or whether the backend will be in an okay state 
            //at the time, but let's shut down the app after the state has been wiped.
            Singleton<UIManager>.Instance.ShowDialog("Really erase your state?  Game will quit after wiping.", "Erase & Quit", "Cancel",
                                                     null,
                                                     (int passedValue) =>
                                                         {
                                                             // Only YES wipes the backend state and the
                                                             // inventory; any other result leaves both untouched.
                                                             if (passedValue == (int)UIConfirmationBox.Result.YES)
                                                             {
                                                                 Singleton<BackendInterface>.Instance.ClearGameState();
                                                                 Singleton<InventoryManager>.Instance.Clear();
                                                                 // Quitting runs in a coroutine so that it happens
                                                                 // after this callback returns.
                                                                 StartCoroutine(QuitLater());
                                                             }
                                                     });
        }
        else if (action == Action.unlockAll)
        {
            Singleton<GameProgression>.Instance.UnlockAllLevels();
        }
        else if(action == Action.cheatMenu)
        {
            clickCount++;

            // Only the exact count opens the menu, and the counter is cleared afterwards, so
            // another 27 clicks open it again.
            if(clickCount == 27) // 3 cubed!
            {
                GameObject instance = Singleton<UIManager>.Instance.SpawnPrefab(cheatMenuPrefab);
                Singleton<WindowManager>.Instance.ShowDialog(instance.GetComponent<UIDialogBox>());

                clickCount = 0;
            }
        }
    }

    IEnumerator QuitLater()
    {
        // WaitForSeconds uses scaled game time, so the delay stalls while Time.timeScale is zero.
        yield return new WaitForSeconds(2);
        Application.Quit();
    }
}
