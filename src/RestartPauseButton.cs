using UnityEngine;

/// <summary>
/// Controls the restarting of the level.
/// </summary>
public class RestartPauseButton : MonoBehaviour 
{
    void OnClick()
    {
        // The click focus manager can refuse the click, in which case no restart happens.
        if(Singleton<ClickFocusManager>.Instance.ProposeClick(gameObject.collider)==false)
        {
            return;         // if we didn't take the click, exit
        }
        
        Singleton<GameFlowController>.Instance.TriggerRestart();
    }
}
