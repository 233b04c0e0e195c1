/*
 * When a click is accepted by the focus manager, asks GameProgression to advance to the next
 * level.
 */
using UnityEngine;

public class GoToNextLevelButton : MonoBehaviour
{
    public string levelName;

    void OnClick ()
    {
        if (!Singleton<ClickFocusManager>.Instance.ProposeClick(gameObject.collider))
            return;
        
        Singleton<GameProgression>.Instance.GoToNextLevel();
    }
}
