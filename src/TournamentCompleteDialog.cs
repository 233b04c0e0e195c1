/*
 * Handles the buttons of the end-of-tournament dialog and shows the next tournament reward. Accept
 * takes button values 0 to 4: values 0, 2 and 4 go through base.Accept, while 1 and 3 open the
 * leaderboard or other dialogs. CloseWithValue turns a closing value into the next step: 0 plays
 * the next level, 2 quits the tournament and 4 goes to the screenshot screen. Update refreshes the
 * reward preview every frame from TournamentManager.
 */
using UnityEngine;
using Unibill.Impl;

public class TournamentCompleteDialog : UIDialogBox
{
    public GameObject moreLivesDialogBox;
    public GameObject confirmBoxPrefab;
    public GameObject nextRewardObject;
    public UISprite nextRewardSprite;
    public UILabel nextRewardCost;

    public override void Accept(int value)
    {
        if (value == 0)                                 // try again
        {            
            // Try again costs one tournament life; when SpendTournamentLives returns false,
            // base.Accept is skipped and the more-lives dialog is shown instead.
            if (Singleton<InventoryManager>.Instance.SpendTournamentLives(1))
            {                                           // plenty of tournament lives
                base.Accept(value);
            }
            else
            {                                           // not enough lives            
                GameObject go = Singleton<UIManager>.Instance.SpawnPrefab(moreLivesDialogBox);
                UIDialogBox ubox = go.GetComponent<UIDialogBox>();            
				Singleton<WindowManager>.Instance.ShowDialog(ubox); 
            }
        }
        else if (value == 1)                            // see all results
        {
            // The leaderboard opens when the player is signed in or when billing runs on the
            // Amazon Appstore; otherwise a confirmation box shows the sign-in warning key.
            if (PlatformTools.Instance.GetSignedIn() || Unibiller.BillingPlatform == BillingPlatform.AmazonAppstore)
            {
                PlatformTools.Instance.ShowLeaderboard(TournamentManager.GetLeaderboardID());
            }
            else
            {
                // The box comes from UIManager's confirmBoxPrefab, not from this class's
                // confirmBoxPrefab field.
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
        else if (value == 2)                            // new tournament
        {
            base.Accept(value);
        }
        else if (value == 3)                            // more lives
        {            
            GameObject go = Singleton<UIManager>.Instance.SpawnPrefab(moreLivesDialogBox);
            UIDialogBox ubox = go.GetComponent<UIDialogBox>();            
			Singleton<WindowManager>.Instance.ShowDialog(ubox);
        }
        else if (value == 4)                            // new costume
        {
			base.Accept(value);
        }
    }

    void Start()
    {        
        nextRewardObject.SetActive(false);        
    }
    
    protected override void CloseWithValue(int value)
        {
            if (value == 0)                             // try again
            {
                Singleton<TournamentManager>.Instance.PlayNextLevel();
            }
            else if (value == 2)
            {   // new tourney
                Singleton<TournamentManager>.Instance.QuitTournament();
            }
            else if (value == 4)                        // new costume
            {
                Singleton<GameProgression>.Instance.GoToScreenshot();
            }
        }

    /// <summary>
    /// Polling every frame lets the preview change as rewards are awarded, for example through the
    /// chained ShowReward dialogs.
    /// </summary>
    void Update()
    {
        ShowLatestTournamentItem();
    }

    void ShowLatestTournamentItem()
    {
        string latestTournamentItem = Singleton<TournamentManager>.Instance.GetLatestTournamentItem();
        // An empty name means no tournament item is left unowned, so the preview is hidden.
        if (latestTournamentItem != string.Empty)
        {
            ItemDatabase.ItemInfo nextAward = Singleton<ItemDatabase>.Instance.Get(latestTournamentItem);
            nextRewardSprite.spriteName = nextAward.sprite;
            // The "#,#" format groups thousands, so 12500 shows as "12,500"; a price of 0 gives an
            // empty string.
            nextRewardCost.text = nextAward.priceInfo.price.ToString("#,#");
            nextRewardObject.SetActive(true);
        }
        else
        {
            nextRewardObject.SetActive(false);
        }
    }
}
