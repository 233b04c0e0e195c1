using UnityEngine;

/// <summary>
/// This class is to give players a daily reward of tournament lives.
/// Once per reward term the player is handed some tournament lives,
/// as long as they are not already at the configured maximum.
/// </summary>
public class DailyRewardManager : Singleton<DailyRewardManager>
{
    // start of the first reward term (Unix time)
    private static readonly long FIRST_TERM_START = 1349240400L;

    // length of how long the reward is open for, i.e. one day
    private static readonly long TERM_LENGTH = 86400L;

    // some values that we don't want to keep calculating over and over
    private static readonly long SECONDS_PER_MINUTE = 60;
    private static readonly long SECONDS_PER_HOUR = SECONDS_PER_MINUTE * 60;
    private static readonly long SECONDS_PER_DAY = SECONDS_PER_HOUR * 24;

    // how many to give the player
    private static readonly int NUMBER_OF_LIVES_PER_DAY = 1;
    private static readonly int MAX_LIVES_TO_GIVE = 10;

    /// <summary>
    /// The UIConfirmationBox that notifies the player when they can
    /// play a tournament
    /// </summary>
    public GameObject dailyRewardConfirmBoxPrefab;

    /// <summary>
    /// Whether to give the daily reward after we are done doing other
    /// things such as mission rewards being handed out or S+ rank window.
    /// </summary>
    public bool CheckForDailyReward()
    {
        bool reward = false;
        // Needs the first backend sync and the named CompleteLevel objective; otherwise nothing is
        // checked or written.
        if (Singleton<BackendInterface>.Instance.FirstSyncComplete &&
            Singleton<ObjectivesManager>.Instance.IsObjectiveCompleted("Get Yourself Learned Part 1",ObjectivesManager.ObjectiveType.CompleteLevel))
        {
            // Compared with the stored timestamp, so each term yields at most one reward.
            long mostRecentRewardTime = Utils.ComputeCurrentTermStart(FIRST_TERM_START, TERM_LENGTH);

            if (mostRecentRewardTime > Singleton<InventoryManager>.Instance.GetDailyRewardTimestamp())
            {
                // Stored even when the player is at the cap and gets nothing, so the term is used
                // up either way.
                Singleton<InventoryManager>.Instance.SetDailyRewardTimestamp(mostRecentRewardTime);

                // The config value overrides the cap, default 10.
                int maxLives = Singleton<ConfigManager>.Instance.GetValue("tournament.maxDailyReward", MAX_LIVES_TO_GIVE);

                if (Singleton<InventoryManager>.Instance.GetTournamentLives() < maxLives)
                {
                    reward = true;
                }
            }
        }

        return reward;
    }

    /// <summary>
    /// Spawn the dialog and notify the player. 
    /// This may cause 'spam', which is fine, with the hope of driving them
    /// to play tournaments
    /// </summary>
    public void GiveRewardAndNotify(System.Action dialogDismissedCallback)
    {
        // Does not re-check the term or the timestamp; CheckForDailyReward is expected to have
        // returned true first.
        Logger.Log("Showing daily reward...");

        int maxLives = Singleton<ConfigManager>.Instance.GetValue("tournament.maxDailyReward", MAX_LIVES_TO_GIVE);
        int livesToGive = Singleton<ConfigManager>.Instance.GetValue("tournament.dailyRewardAmount", NUMBER_OF_LIVES_PER_DAY);

        // Keeps the total at the cap. For example, cap 10, 9 lives and amount 3 give 1.
        if (livesToGive + Singleton<InventoryManager>.Instance.GetTournamentLives() >= maxLives)
        {
            livesToGive = maxLives - Singleton<InventoryManager>.Instance.GetTournamentLives();
        }

        Singleton<InventoryManager>.Instance.BuyTournamentLives(livesToGive, 0);

        GameObject instance = Singleton<UIManager>.Instance.SpawnPrefab(dailyRewardConfirmBoxPrefab);
        UIDailyRewardConfirmationBox confirmBox = instance.GetComponent<UIDailyRewardConfirmationBox>();
        Logger.Assert(confirmBox != null, "Trying to spawn a dialog that doesn't have a UIConfirmationBox in its root! (" + dailyRewardConfirmBoxPrefab.name + ")");
        if(confirmBox != null)
        {
            confirmBox.SetUp("YouGotTournamentLives", "AcceptButton", "PlayTournamentNow", "DailyReward", (int acceptValue) => 
            {
                // YES only runs the callback; any other result goes to the tournament and skips
                // the callback.
                if (acceptValue == (int)UIConfirmationBox.Result.YES)
                {
                    if(dialogDismissedCallback != null)
                        dialogDismissedCallback();
                }
                else
                {
                    Singleton<GameProgression>.Instance.GoToTournament();
                }
            });
            // "#,#" groups thousands, e.g. x1,200 in an English culture.
            confirmBox.SetAmountLabel("x" + livesToGive.ToString("#,#"));

            Singleton<WindowManager>.Instance.ShowDialog(confirmBox);
        }
    }
}
