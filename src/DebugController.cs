using UnityEngine;

public class DebugController : Singleton<DebugController>
{
    public GameObject globalSingletonsPrefab;

    void Awake()
    {
        // Instantiated copies get "(Clone)" appended, so both names are checked. Scenes without
        // the singletons get one copy and never a duplicate.
        if (
            GameObject.Find("Global Singletons") == null &&
            GameObject.Find("Global Singletons(Clone)") == null
            )
        {
            Object.Instantiate(globalSingletonsPrefab);
        }
    }

    /// <summary>
    /// Automatically unlock all unlockable items. This can be commented out in the prefab 
    /// game object this is attached to
    /// </summary>
    public void UnlockAllLevels()
    {
        Singleton<GameProgression>.Instance.UnlockAllLevels();
    }

    /// <summary>
    /// Automatically add 1k notes to the player's account. This can be commented out in the prefab 
    /// game object this is attached to
    /// </summary>
    public void AddNotes()
    {
        // Adds exactly 1000 notes per call.
        Singleton<InventoryManager>.Instance.AddNotes(1000);
    }

    /// <summary>
    /// Beat a level in a real game-like way. Assuming the CompleteLevel objective is the required objective you
    /// might want to beat a level. This can be commented out in the prefab.
    /// </summary>
    public void BeatLevel()
    {
        ObjectivesManager.ObjectiveType[] objectivesToTry = new ObjectivesManager.ObjectiveType[] { ObjectivesManager.ObjectiveType.CompleteLevel };
        // Completes the level with only the CompleteLevel objective before moving on.
        Singleton<GameProgression>.Instance.CompleteCurrentLevel(objectivesToTry);
        Singleton<GameProgression>.Instance.GoToNextLevel();
    }
}
