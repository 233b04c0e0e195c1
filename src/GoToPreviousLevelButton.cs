/*
 * When a click is accepted by the focus manager, asks GameProgression to go back to the previous
 * level.
 */
using UnityEngine;

public class GoToPreviousLevelButton : MonoBehaviour
{
    void OnClick ()
    {
        if (!Singleton<ClickFocusManager>.Instance.ProposeClick(gameObject.collider))
            return;
        
        Singleton<GameProgression>.Instance.GoToPreviousLevel();
    }
}
