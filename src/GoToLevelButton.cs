/*
 * When a click is accepted, sends the player either to a fixed screen chosen by namedLevel or,
 * when namedLevel is None, to the scene named in levelName.
 */
using UnityEngine;

public class GoToLevelButton : MonoBehaviour
{
    public enum NamedLevel {
        None,
        Title,
        LevelSelect,
        Store,
        Tournament
    }

    public NamedLevel namedLevel;
    public string levelName;
    
    void OnClick()
    {
        // If the focus manager declines the click, nothing happens.
        if (!Singleton<ClickFocusManager>.Instance.ProposeClick(gameObject.collider))
            return;
        
        if (namedLevel != NamedLevel.None) {
            switch(namedLevel) {
              case NamedLevel.Title: Singleton<GameProgression>.Instance.GoToTitle(); break;
              case NamedLevel.LevelSelect: Singleton<GameProgression>.Instance.GoToLevelSelect(); break;
              case NamedLevel.Store: Singleton<GameProgression>.Instance.GoToStore(); break;
              case NamedLevel.Tournament: Singleton<GameProgression>.Instance.GoToTournament(); break;
            }
        } else {
            // levelName is used only when namedLevel is None.
            Singleton<GameProgression>.Instance.GoToLevel(levelName);
        }
    }
}
