/*
 * Runs a tournament: a sequence of levels played in one run, a running score, paid continues and
 * reward items. Start collects the attachable tournament-exclusive items and builds the level
 * list, minus tutorials and a few named levels, ordered by a biased shuffle seeded with the
 * current term start so the order stays the same within a term. PlayNextLevel walks that list and
 * carries the score forward; PlayerDied raises the continue cost and shows the continue dialog,
 * after which RestartLevel or EndTournament runs. EndTournament scores and reports the run, resets
 * its counters and awards the cheapest unowned tournament item once the stored high score reaches
 * its price.
 */
using UnityEngine;
using System.Collections.Generic;

public class TournamentManager : Singleton<TournamentManager>
{
    private static readonly string SKU1_NAME = "tournamentSku1";
    private static readonly string SKU2_NAME = "tournamentSku2";
    private static readonly string SKU3_NAME = "tournamentSku3";
    /// <summary>
    /// Origin of the terms; Utils.ComputeCurrentTermStart uses it with TERM_LENGTH to find the
    /// current term start.
    /// </summary>
    private static readonly long FIRST_TERM_START = 1349247600; // Oct 3 2012 00:00:00 PDT
    /// <summary>
    /// 60 * 60 * 24 is 86400, the seconds in a day, so each term is one day long.
    /// </summary>
    private static readonly long TERM_LENGTH = 60 * 60 * 24;
    private static readonly string TOURNAMENT_LEADERBOARD_ID = "tournament";
    /// <summary>
    /// Read only through NewGameTournamentLives.
    /// </summary>
    private static readonly int NUMBER_OF_TOURNAMENT_LIVES_AT_START = 12;
    public enum TournamentSku { SKU1, SKU2, SKU3 };
    public GameObject restartDialogPrefab;
    public GameObject continueDialogPrefab;
    public GameObject gotRewardDialogPrefab;
    public AudioSet equipAwardItemSound;
    /// <summary>
    /// Position in tournamentList of the next level to load; PlayNextLevel increments it after
    /// loading and EndTournament resets it to 0.
    /// </summary>
    private int index = 0;
    private int numberContinues = 0;
    private bool tournamentOn = false;
    private List<string> tournamentList;
    /// <summary>
    /// Set once a score has been computed for this run; QuitTournament clears it.
    /// </summary>
    private bool hasScore = false;
    private int totalScore = 0;
    /// <summary>
    /// Score carried in from levels already finished, to which ComputeScore adds the current
    /// level's total.
    /// </summary>
    private int finishedLevelsScore = 0;
    private string lastRank;
    private int costToContinue = 0;
    /// <summary>
    /// Names of the tournament-exclusive items, filled by Start; GetLatestTournamentItem reads it,
    /// so it needs Start to have run.
    /// </summary>
    private string[] tournamentItems;

    // getters and setters
    public bool TournamentActive 
    { 
        get {
            return tournamentOn;
        }
        set 
        {
            tournamentOn = value;

        }
    }
    /// <summary>
    /// Write-only; TournamentStartDialog sets it to 0 before the first PlayNextLevel.
    /// </summary>
    public int TournamentIndex { set {index = value;}}
    public bool HasScore {get { return hasScore;}}
    public int LastScore {get {return totalScore;}}    
    public int NewGameTournamentLives { get { return NUMBER_OF_TOURNAMENT_LIVES_AT_START; } }
    public string Rank { get { return lastRank; } }
    public int CostToContinue { get { return costToContinue; } }
    public static string GetLeaderboardID()
    {
        return TOURNAMENT_LEADERBOARD_ID;
    }

    /// <summary>
    /// An enum value outside the three cases returns an empty string.
    /// </summary>
    public string GetSkuName(TournamentSku sku)
    {
        string skuName = string.Empty;
        switch(sku)
        {
            case TournamentSku.SKU1:
            skuName = SKU1_NAME;
            break;
            case TournamentSku.SKU2:
            skuName = SKU2_NAME;
            break;
            case TournamentSku.SKU3:
            skuName = SKU3_NAME;
            break;
        }
        return skuName;
    }

    public void SetTournamentRank(string rank)
    {
        lastRank = rank;
    }

    public void PlayerDied()
    {
        // The cost rises before the dialog reads it, so the first death costs 1 life, the second 2
        // and the third 3, until EndTournament or QuitTournament resets it to 0.
        costToContinue++;
        // The game is paused with Time.timeScale 0 after the dialog is shown; RestartLevel and
        // QuitTournament set it back to 1.
        GameObject continueGo = Singleton<UIManager>.Instance.SpawnPrefab(continueDialogPrefab);
        Singleton<WindowManager>.Instance.ShowDialog(continueGo.GetComponent<UIDialogBox>());
        Time.timeScale = 0;
    }

    public void RestartLevel()
    {
        Time.timeScale = 1;
        // TournamentActive reads false while GameProgression.ResetLevel runs and true again after
        // it.
        tournamentOn = false;
        Singleton<GameProgression>.Instance.ResetLevel();
        tournamentOn = true;
        // Counts restarts for the Tournament:Continues analytics event sent by EndTournament.
        numberContinues++;
    }

    public void EndTournament()
    {
        totalScore = ComputeScore();
        
        Logger.Log("Tournament Ended!  Score: " + totalScore);
        
        hasScore = true;
        Time.timeScale = 0;
        GameObject restartGo = Singleton<UIManager>.Instance.SpawnPrefab(restartDialogPrefab);
        PlatformTools.Instance.SubmitLeaderboardScore(totalScore, GetLeaderboardID());
        Singleton<WindowManager>.Instance.ShowDialog(restartGo.GetComponent<UIDialogBox>());
        tournamentOn = false;               // turn things off so retry works

        Analytics.LogEventWithValue("Tournament:Continues", numberContinues);
        Analytics.LogEventWithValue("Tournament:NumberOfLevelsCompleted", index + 1);
        Analytics.LogEventWithValue("Tournament:Score", totalScore);

        Logger.Log("Tournament ended on level " + index + ", with " + numberContinues + " continues");
        // Resetting here makes the next run start at the first level with no continues charged
        // yet.
        index = 0;
        numberContinues = 0;
        costToContinue = 0;

        // The stored high score only ever rises, and CheckForReward compares item prices against
        // it.
        if (totalScore > Singleton<InventoryManager>.Instance.GetTournamentHighScore())
        {
            Singleton<InventoryManager>.Instance.SetTournamentHighScore(totalScore);
        }

        long termStart = Utils.ComputeCurrentTermStart(FIRST_TERM_START,TERM_LENGTH);
        Logger.Log("termstart: "+termStart+" , last day: "+Singleton<InventoryManager>.Instance.GetTournamentLastDay());
        // A term start later than the stored last day marks the first finished tournament of this
        // term, so TournamentPlays is counted at most once per term.
        if (termStart>Singleton<InventoryManager>.Instance.GetTournamentLastDay())
        {
            Singleton<InventoryManager>.Instance.IncrementCount(InventoryManager.Count.TournamentPlays);
            Singleton<InventoryManager>.Instance.SetLastTournamentDay((int)termStart);
            Singleton<AchievementUnlocker>.Instance.CheckTournamentPlays();
        }
        Singleton<InventoryManager>.Instance.IncrementCount(InventoryManager.Count.TournamentFinished);

        // ok award a reward
        string itemToWin = GetLatestTournamentItem();
        // The item name was read just before CheckForReward, which buys that item; read afterwards
        // it would name the next one.
        if (CheckForReward())
        {
            ShowReward(itemToWin);
        }
    }

    /// <summary>
    /// Shows one reward dialog for itemToWin with its sprite and localized name. Its callback
    /// equips the item on value 1 and then runs CheckForReward again, so a high score that covers
    /// several items produces one dialog per item, each opened from the previous one's callback.
    /// </summary>
    public void ShowReward(string itemToWin)
    {
        GameObject confirmGo = Singleton<UIManager>.Instance.SpawnPrefab(gotRewardDialogPrefab);
        UIConfirmationBoxWithSprite confirmBox = confirmGo.GetComponent<UIConfirmationBoxWithSprite>();
        //check if the box is spawned and the needed script is attached
        if (confirmBox != null)
        {
            ItemDatabase.ItemInfo item = Singleton<ItemDatabase>.Instance.Get(itemToWin);
            string buttonText = string.Format(Localization.Localize("TournamentRewardDescription"), Localization.Localize(item.name));
            confirmBox.SetUpSprite(null,item.sprite);
            // prepare the box, message and name of the button                
            confirmBox.SetUp(buttonText, "CloseButton", "Equip", "TournamentReward", delegate(int acceptValue)
            {                
                if (acceptValue == 0)
                {
                    // Keep on going, do nothing since the item's locked    

                }
                else if (acceptValue == 1)
                {
                    // equip it
                    equipAwardItemSound.Play();
                    Singleton<InventoryManager>.Instance.UnequipAttachPoint(item);
                    Singleton<InventoryManager>.Instance.SetEquipped(itemToWin, true);
                }
                
                // check for more aquired items
                string itemToWinAfter = GetLatestTournamentItem();
                // The name was read before CheckForReward for the same reason as in EndTournament.
                if (CheckForReward())
                {
                    ShowReward(itemToWinAfter);
                }
                return;
            });
            // pop it up in the screen
            Singleton<WindowManager>.Instance.ShowDialog(confirmBox);
        }
    }

    /// <summary>
    /// Leaves the run without scoring: counters and continue cost reset, time restarts, hasScore
    /// clears and the tournament screen loads; index is left as is and TournamentStartDialog resets
    /// it.
    /// </summary>
    public void QuitTournament()
    {
        numberContinues = 0;
        costToContinue = 0;
        Time.timeScale = 1;
        tournamentOn = false;
        hasScore = false;
        Singleton<GameProgression>.Instance.GoToTournament();
    }

    /// <summary>
    /// Before loading, a running tournament banks its score: 300 from finished levels plus a
    /// current total of 150 gives 450, which becomes finishedLevelsScore for the next level. The
    /// first call of a run finds tournamentOn false and starts from 0.
    /// </summary>
    public void PlayNextLevel()
    {
        Singleton<ObjectivesManager>.Instance.SelectedObjective = ObjectivesManager.ObjectiveType.Tournament;
        if (tournamentOn)
        {
            totalScore = ComputeScore();
            Logger.Log("Tournament Score: " + totalScore);
            hasScore = true;
        }
        else
        {
            totalScore = 0;
        }        
        tournamentOn = true;
        // With 10 levels, calls at index 0 to 9 load a level; the call at index 10 ends the
        // tournament instead.
        if (index < tournamentList.Count)
        {
            finishedLevelsScore = totalScore;
            Singleton<GameProgression>.Instance.GoToLevel(tournamentList[index]);
            index++;
        }
        else
        {
            EndTournament();
        }
    }
    
    /// <summary>
    /// The run's score: the coins of the levels finished in this run, plus the TrackObjectives
    /// total of the level being played.
    /// </summary>
    private int ComputeScore()
    {
        // Get the current score;
        return finishedLevelsScore + Singleton<TrackObjectives>.Instance.Total;
    }

    /// <summary>
    /// Reorders levels by a weighted draw without replacement: each level gets weight easyBias *
    /// (cos(i * pi / n) + 1), so early entries are far likelier to be drawn first. With easyBias 1
    /// and 4 levels the weights are 2, 1.71, 1 and 0.29.
    /// </summary>
    private void BiasedSort(List<string> levels, float easyBias)
    {
        // compute sort bias -- random towards top of list
        Dictionary<string, float> gravity = new Dictionary<string, float>();
        float totalGravity = 0;
        {
            for (int lvl = 0; lvl < levels.Count; lvl++)
            {
                float g = (Mathf.Cos(lvl * Mathf.PI / levels.Count)) * easyBias + easyBias;
                gravity[levels[lvl]] = g;
                totalGravity += g;
            }
        }

        // random sort.
        List<string> sorted = new List<string>();
        long termStartTime = Utils.ComputeCurrentTermStart(FIRST_TERM_START, TERM_LENGTH);
        int oldRandomSeed = Random.seed;
        // Seeding with the term start gives every call in the same term the same order; the seed
        // read before is put back after the draw.
        Random.seed = (int)termStartTime;
        {
            while (levels.Count > 0)
            {
                // r falls within the remaining total weight, and the first level whose running sum
                // passes r is taken; for weights 2 and 1.71, r of 2.5 picks the second.
                float r = Random.Range(0, totalGravity);
                float runningGravity = 0;
                for (int i = 0; i < levels.Count; i++)
                {
                    runningGravity += gravity[levels[i]];
                    if (runningGravity > r)
                    {
                        string level = levels[i];
                        // Removing the taken weight keeps later draws within the weights still in
                        // the list.
                        totalGravity -= gravity[levels[i]];
                        levels.RemoveAt(i);
                        sorted.Add(level);
                        break;
                    }
                }
            }
        }
        Random.seed = oldRandomSeed;

        // The caller's list is refilled in place with the drawn order.
        levels.Clear();
        levels.AddRange(sorted);
    }

    /// <summary>
    /// Returns the cheapest tournament item not yet owned, or an empty string when all are owned. A
    /// price of 0 counts as no pick yet, so a later item replaces a free one; on equal prices the
    /// earlier item stays. For example, unowned prices 500, 200 and 800 give the 200 item.
    /// </summary>
    public string GetLatestTournamentItem()
    {
        string itemToWin = string.Empty;
        int cheapestPriceWeFound = 0;
        for (int i = 0; i < tournamentItems.Length; i++)
        {            
            if (!Singleton<InventoryManager>.Instance.GetOwned(tournamentItems[i]))
            {
                ItemDatabase.ItemInfo item = Singleton<ItemDatabase>.Instance.Get(tournamentItems[i]);
                if (cheapestPriceWeFound==0 || item.priceInfo.price<cheapestPriceWeFound)
                {   
                    cheapestPriceWeFound = item.priceInfo.price;
                    itemToWin = tournamentItems[i];
                }
            }
        }
        return itemToWin;
    }

    /// <summary>
    /// Grants at most one item per call: the current cheapest unowned item is bought at price 0
    /// when the stored high score is at least its price, so a high score of 1000 earns an item
    /// priced 800 but not one priced 1200.
    /// </summary>
    public bool CheckForReward()
    {
        bool gotNewAward = false;
        // get the item you're trying to win, climbing the list of rewards
        string itemToWin = GetLatestTournamentItem();
        if (itemToWin==string.Empty)
        {
            return false;
        }
        ItemDatabase.ItemInfo item = Singleton<ItemDatabase>.Instance.Get(itemToWin);
        // is it in our budget?
        int cost = item.priceInfo.price;

        if (Singleton<InventoryManager>.Instance.GetTournamentHighScore() >= cost)
        {
            Singleton<InventoryManager>.Instance.BuyItem(itemToWin, 0);
            gotNewAward = true;
        }
        return gotNewAward;
    }

    /// <summary>
    /// The first pass counts matching items to size the array and the second fills it in the same
    /// order; matching means an attach point other than None and the tournamentExclusive flag.
    /// </summary>
    void Start()
    {
        string[] itemNames = Singleton<ItemDatabase>.Instance.GetItemNames();
        int itemCount = 0;
        for (int i = 0; i < itemNames.Length; i++)
        {
            ItemDatabase.ItemInfo item = Singleton<ItemDatabase>.Instance.Get(itemNames[i]);
            if (item.attachInfo != null && item.attachInfo.attachPoint != ItemDatabase.AttachPoint.None && item.attachInfo.tournamentExclusive)
            {
                itemCount++;
            }
        }
        tournamentItems = new string[itemCount];
        // precache all items that aren't default ones
        int itemIndex = 0;
        for (int i = 0; i < itemNames.Length; i++)
        {
            ItemDatabase.ItemInfo item = Singleton<ItemDatabase>.Instance.Get(itemNames[i]);
            if (item.attachInfo != null && item.attachInfo.attachPoint != ItemDatabase.AttachPoint.None && item.attachInfo.tournamentExclusive)
            {
                tournamentItems[itemIndex] = itemNames[i];                
                Logger.Log(tournamentItems[itemIndex] + " added");
                itemIndex++;
            }
        }

        // build tournament list
        string[] levelChoices = Singleton<MasterOfUnlocking>.Instance.GetAllLevelNames();
        tournamentList = new List<string>(levelChoices);
        // List.Remove drops the first match and does nothing for a name not in the list.
        tournamentList.Remove("Get Yourself Learned Part 1");
        tournamentList.Remove("Get Yourself Learned Part 2");
        tournamentList.Remove("RotatingFloor");
        tournamentList.Remove("WorldBuilding");
        tournamentList.Remove("Blazing Inferno");

        // Remove the tutorials
        string trainingTutorialLevelName = "TrainingGroundsIntro";
        string cloudTutorialLevelName = "CloudWorldIntro";
        string castleTutorialLevelName = "CastleWorldIntro";
        string lavaTutorialLevelName = "LavaWorldIntro";

        tournamentList.Remove(trainingTutorialLevelName);
        tournamentList.Remove(cloudTutorialLevelName);
        tournamentList.Remove(castleTutorialLevelName);
        tournamentList.Remove(lavaTutorialLevelName);

        // easyBias 1 gives weights from 2 at the top of the list down toward 0 at its end.
        BiasedSort(tournamentList, 1);
    }
}
