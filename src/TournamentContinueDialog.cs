/*
 * Countdown dialog that offers a continue after death for TournamentManager.CostToContinue lives.
 * The timer runs down from maxContinueSeconds only while this dialog is on top and no purchase is
 * pending, and when it passes zero Update calls Accept(2), the quit value. Accept(0) spends the
 * lives or, when short, opens the more-lives dialog and sets continuePending, which Update
 * resolves once this dialog is on top again. CloseWithValue maps 0 to RestartLevel and 2 to
 * EndTournament.
 */
using UnityEngine;

public class TournamentContinueDialog : UIDialogBox
{
    public int maxContinueSeconds;
    public GameObject moreLivesDialogBox;
    public UILabel cost;
    public UISprite filledSprite;
    private float remainingTime;
    private bool continuePending;
    private bool dirty;
    private bool timeOver;
    public override void Accept(int value)
    {
        if (value == 0)
        {                                               // try again
            if (Singleton<InventoryManager>.Instance.SpendTournamentLives(Singleton<TournamentManager>.Instance.CostToContinue))
            {
                base.Accept(value);
            }
            else
            {
                GameObject go = Singleton<UIManager>.Instance.SpawnPrefab(moreLivesDialogBox);
                UIDialogBox ubox = go.GetComponent<UIDialogBox>();
                Singleton<WindowManager>.Instance.ShowDialog(ubox);
                continuePending = true;
            }
        }
        else if (value==1)
        {
            // Value 1 takes one second off the timer, only while this dialog is on top and no
            // purchase is pending.
            if (Singleton<WindowManager>.Instance.IsDialogTop(this) && !continuePending)
            {
                remainingTime--;
            }
        }
        else if (value == 2)
        {
            base.Accept(value);                         // quit
        }
    }

    protected override void CloseWithValue(int value)
    {
        if (value == 0)
        {                                               // try again
            Singleton<TournamentManager>.Instance.RestartLevel();
        }
        else if (value==2)
        {                                               // quit
            Singleton<TournamentManager>.Instance.EndTournament();
        }
    }
    void OnEnable()
    {
        // Every enable restarts the countdown and, through dirty, re-reads the cost on the next
        // Update.
        remainingTime = maxContinueSeconds;
        continuePending = false;
        dirty = true;
        timeOver = false;
    }

    void Update()
    {
        if (dirty)
        {
            cost.text = Singleton<TournamentManager>.Instance.CostToContinue.ToString();
            dirty = false;
        }
        if (!timeOver && Singleton<WindowManager>.Instance.IsDialogTop(this))
        {
            if (continuePending)
            {
                continuePending = false;
                // The continue is retried only when the lives now cover the cost; otherwise the
                // flag is cleared and the countdown resumes.
                if (Singleton<InventoryManager>.Instance.GetTournamentLives() >= Singleton<TournamentManager>.Instance.CostToContinue)
                {
                    Accept(0);
                }
            }
            else
            {
                // make sure that the timer stops when real dialog is showing, or doesn't resume till the screen is hidden
                remainingTime = remainingTime - RealTime.deltaTime;
                // For example, with maxContinueSeconds 10 and 4 seconds left the fill is 0.4.
                filledSprite.fillAmount = remainingTime / maxContinueSeconds;
                if (remainingTime < 0)
                {
                    // timeOver is set first so Accept(2) is called only once.
                    timeOver = true;
                    Accept(2);
                }
            }
        }
    }

    private void CloseRequested()
    {
        // Zeroing the time makes the next counting Update go below zero and quit.
        remainingTime = 0;
    }
}
