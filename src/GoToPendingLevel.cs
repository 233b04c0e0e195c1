/*
 * After delay seconds, loads the level that GameProgression holds as pending and clears that
 * pending entry.
 */
using UnityEngine;

public class GoToPendingLevel : MonoBehaviour
{
    public float delay;

    float timeRemaining;

    void Start()
    {
        timeRemaining = delay;
    }

    void Update()
    {
        timeRemaining -= Time.deltaTime;

        if (timeRemaining < 0)
        {
            string levelName = Singleton<GameProgression>.Instance.PendingLevel;

            // The name is read before the pending entry is cleared.
            Singleton<GameProgression>.Instance.ClearPendingLevel();
            Singleton<GameProgression>.Instance.GoToLevel(levelName);

            // Removes only this component, so the load is not triggered again on later frames.
            Destroy(this);
        }
    }
}
