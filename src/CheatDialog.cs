/*
 * Builds up a payout of notes. The first Accept(1) unlocks the full game and sets the payout to
 * 1000, and each later Accept(1) adds 100 and may reveal a strikethrough. Accept(0) adds the
 * payout to the inventory and then runs the base Accept, and other values do nothing.
 */
using UnityEngine;

public class CheatDialog : UIDialogBox
{
    public GameObject[] strikethroughs;
    public UILabel payoutAmount;

    public AudioSet payoutAudio;
    public AudioSet unlockAudio;
    public AudioSet strikethroughAudio;

    /// <summary>
    /// Zero marks that the unlock has not yet run, since the payout only grows after that.
    /// </summary>
    private int payout = 0;

    void Start() {
        for (int i = 0; i < strikethroughs.Length; i++) {
            strikethroughs[i].SetActive(false);
        }

        payoutAmount.text = "0";
    }

    public override void Accept(int value)
    {
        if (value == 0)
        {
            Singleton<InventoryManager>.Instance.AddNotes(payout);
            base.Accept(value);
        }
        else if (value == 1)
        {
            if (payout == 0) {
                Singleton<GameUnlockManager>.Instance.UnlockFullGame();
                unlockAudio.Play();

                payout = 1000;
                payoutAmount.text = payout.ToString();
            }
            else {
                payout += 100;
                payoutAmount.text = payout.ToString();

                payoutAudio.Play();
                // Checked highest first, so each press reveals at most one object; for example,
                // 1000 to 1100 reveals index 0, and 5000 to 5100 reveals index 1.
                if (payout > 10000 && !strikethroughs[2].activeInHierarchy)
                {
                    strikethroughAudio.Play();
                    strikethroughs[2].SetActive(true);
                }
                else if (payout > 5000 && !strikethroughs[1].activeInHierarchy) {
                    strikethroughAudio.Play();
                    strikethroughs[1].SetActive(true);
                }
                else if (payout > 1000 && !strikethroughs[0].activeInHierarchy) {
                    strikethroughAudio.Play();
                    strikethroughs[0].SetActive(true);
                }
            }
        }
    }
}
