/*
 * Tournament lobby dialog: by Accept values 0 to 4 it starts a run, opens the leaderboard or the
 * lives shop, returns to the title or signs in. Its Start coroutine shows the rules once, after
 * any camera transition finishes, and on later visits awards a pending reward; it then shows the
 * leaderboard button or a sign-in warning, which WaitForSignIn replaces once the player signs in.
 * Update keeps the next-reward preview current.
 */
using UnityEngine;
using System.Collections;
using Unibill.Impl;

public class TournamentStartDialog : UIDialogBox
{
    // strings
    public string needMoreLives;
    public string acceptMoreLives;
    public GameObject confirmBoxPrefab;
    public GameObject moreLivesDialogBox;
    public GameObject warningParent;
    public UILabel warningLabel;    // == leaderboard text
    public GameObject leaderboardObject;        // == leaderboard text
    public GameObject nextRewardObject;
    public UISprite nextRewardSprite;
    public UILabel nextRewardCost;

    public override void Accept(int value)
    {
        if (value == 0)                 // START
        {                            
            // Starting costs one life; index 0 makes PlayNextLevel load the first level of the
            // list, and the score starts at 0 because tournamentOn is false after EndTournament or
            // QuitTournament.
            if (Singleton<InventoryManager>.Instance.SpendTournamentLives(1))
            {
                Singleton<TournamentManager>.Instance.TournamentIndex = 0;
                Singleton<TournamentManager>.Instance.PlayNextLevel();
            }
            else
            {
                GameObject go = Singleton<UIManager>.Instance.SpawnPrefab(moreLivesDialogBox);
                UIDialogBox ubox = go.GetComponent<UIDialogBox>();            
				Singleton<WindowManager>.Instance.ShowDialog(ubox);
            }        
        }
        else if (value==1)              // leaderboard
        {
            // Same rule as the complete dialog: signed in or Amazon Appstore billing opens the
            // leaderboard, else the sign-in warning box.
            if (PlatformTools.Instance.GetSignedIn() || Unibiller.BillingPlatform == BillingPlatform.AmazonAppstore)
            {
                PlatformTools.Instance.ShowLeaderboard(TournamentManager.GetLeaderboardID());
            }
            else
            {
                GameObject confirmGo = Singleton<UIManager>.Instance.SpawnPrefab(Singleton<UIManager>.Instance.confirmBoxPrefab);
                UIConfirmationBox confirmBox = confirmGo.GetComponent<UIConfirmationBox>();
                //check if the box is spawned and the needed script is attached
                if (confirmBox != null)
                {
                    // prepare the box, message and name of the button                
                    confirmBox.SetUp("TournamentSignInWarningGooglePlus", "AcceptButton", null, null, null);
                    // pop it up in the screen
                    Singleton<WindowManager>.Instance.ShowDialog(confirmBox);
                }                    
            }
        }
        else if (value==2)               // CLOSE
        {
            Singleton<GameProgression>.Instance.GoToTitle();
        }
        else if (value==3 )              // get more lives
        {
            GameObject go = Singleton<UIManager>.Instance.SpawnPrefab(moreLivesDialogBox);
            UIDialogBox ubox = go.GetComponent<UIDialogBox>();            
			Singleton<WindowManager>.Instance.ShowDialog(ubox);
            
        }
        else if (value==4)              // sign In            
        {            
           // When the warning path is active, WaitForSignIn picks up the result by polling
           // GetSignedIn.
           PlatformTools.Instance.SignIn(true);
        }
    }

    /// <summary>
    /// Unlike the complete dialog, this only turns the preview on; Start hides it first.
    /// </summary>
    void ShowLatestTournamentItem()
    {
        string latestTournamentItem = Singleton<TournamentManager>.Instance.GetLatestTournamentItem();
        if (latestTournamentItem != string.Empty)
        {
            ItemDatabase.ItemInfo nextAward = Singleton<ItemDatabase>.Instance.Get(latestTournamentItem);
            nextRewardSprite.spriteName = nextAward.sprite;
            nextRewardCost.text = nextAward.priceInfo.price.ToString("#,#");
            nextRewardObject.SetActive(true);
        }
    }

    /// <summary>
    /// Polling keeps the preview in step with rewards awarded while the lobby is open.
    /// </summary>
    void Update()
    {        
        ShowLatestTournamentItem();
    }
    
    IEnumerator Start()
    {
        nextRewardObject.SetActive(false);
        // TOURNAMENT_RULES marks the rules as seen; until it is set, the rules dialog appears
        // instead of the reward check.
        if (!Singleton<InventoryManager>.Instance.GetEvent(InventoryManager.SpecialEvents.TOURNAMENT_RULES))
        {
            // Without a transition controller animating stays false and no frame is waited; with
            // one, the loop yields one frame at a time until Animating turns false.
            bool hasTransitionController = Singleton<CameraTransitionController>.Exists;
            bool animating = hasTransitionController ? Singleton<CameraTransitionController>.Instance.Animating : false;
            while (animating)
            {
                yield return null;
                animating = hasTransitionController ? Singleton<CameraTransitionController>.Instance.Animating : false;
            }
            Singleton<UIManager>.Instance.ShowDialog("TournamentDescription", "AcceptButton", null, "TournamentRules", null);
            Singleton<InventoryManager>.Instance.SetEvent(InventoryManager.SpecialEvents.TOURNAMENT_RULES, true);
        }
        else
        {
            // Read before CheckForReward, which buys that item.
            string itemToWin = Singleton<TournamentManager>.Instance.GetLatestTournamentItem();
            if (Singleton<TournamentManager>.Instance.CheckForReward())
            {
                Singleton<TournamentManager>.Instance.ShowReward(itemToWin);
            }
        }
        ShowLatestTournamentItem();
        if (PlatformTools.Instance.GetSignedIn() || Unibiller.BillingPlatform == BillingPlatform.AmazonAppstore)            
        {
            warningParent.SetActive(false);
            leaderboardObject.SetActive(true);
        }
        else
        {            
            warningLabel.text = Localization.Localize("TournamentSignInWarningGooglePlus");
            leaderboardObject.SetActive(false);
            // The coroutine checks sign-in once a second and then swaps the warning for the
            // leaderboard button.
            StartCoroutine(WaitForSignIn());
        }
    }

    IEnumerator WaitForSignIn()
    {
        while (!PlatformTools.Instance.GetSignedIn())
        {
            yield return new WaitForSeconds(1.0f);
        }
        warningParent.SetActive(false);
        leaderboardObject.SetActive(true);
    }
}
