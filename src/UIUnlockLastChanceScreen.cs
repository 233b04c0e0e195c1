/*
 * Offer dialog for unlocking the full game at a discounted price, shown with a randomly started
 * slideshow that cycles on a timer and plays a sound at each change. Setup fills the price labels
 * and stores the completion callback. Choosing 1 closes the dialog and reports 1. Choosing 0
 * starts a purchase, and only a successful result unlocks the game, refreshes the menu and level
 * select, closes this dialog and opens a follow-up dialog that reports 0 when dismissed.
 */
using UnityEngine;

public class UIUnlockLastChanceScreen : UIDialogBox
{
    public UISprite acceptButtonArt;
    public UILabel currentPriceLabel;
    public UILabel percentOffLabel;
    public UILabel fullPriceLabel;
    public AudioSet equipAwardItemSound;
    public UILabel awardDescriptionLabel;

    public UITexture slideshowTexture;
    public Texture2D[] slideshowTextures;
    public AudioSet changeSlideshowSFX;
    public float slideshowTimeBetweenPictures;

    /// <summary>
    /// Only set in the purchase branch of Accept, so it holds 0 when PurchaseResult closes the
    /// dialog.
    /// </summary>
    int acceptedValue;

    //used for slideshow stuff
    float slideshowTimer;
    bool slideshowOn;
    int slideshowIndex;

    System.Action<int> completeCallback;

    void Start()
    {
        string note1Desc = Localization.Localize("UnlockDescript1");
        // Fills the localized description's placeholders with the note award and the tournament
        // lives award, in that order.
        awardDescriptionLabel.text = string.Format(note1Desc, Singleton<GameUnlockManager>.Instance.UnlockGameNoteAward, Singleton<GameUnlockManager>.Instance.UnlockGameTournamentLivesAward);

        slideshowIndex = Random.Range(0, slideshowTextures.Length);
        slideshowTexture.mainTexture = slideshowTextures[slideshowIndex];
        slideshowOn = true;
        // Time of the next slide change as an absolute Time.time value, not a countdown.
        slideshowTimer = Time.time + slideshowTimeBetweenPictures;
    }

    void Update()
    {
        if (slideshowOn)
        {
            if (slideshowTimer < Time.time)
            {
                slideshowIndex++;
                // Wraps past the last texture back to the first, so with three textures the order
                // from index 2 is 0, 1, 2.
                if (slideshowIndex > slideshowTextures.Length - 1)
                {
                    slideshowIndex = 0;
                }

                slideshowTexture.mainTexture = slideshowTextures[slideshowIndex];
                changeSlideshowSFX.Play();
                slideshowTimer = Time.time + slideshowTimeBetweenPictures;
            }
        }
    }

    public void Setup(System.Action<int> callOnComplete)
    {
        PurchasableItem item = Singleton<PurchaseManager>.Instance.GetPurchasableItem(PurchaseManager.SKUType.SpecialOfferUnlock);
        // A missing item or empty price hides the accept button art and leaves the percent-off and
        // full-price labels untouched.
        if (item == null || item.localizedPriceString == null || item.localizedPriceString == "")
        {
            currentPriceLabel.text = Localization.Localize("CostUnavailable");
            acceptButtonArt.enabled = false;
        }
        else
        {
            currentPriceLabel.text = item.localizedPriceString;
            acceptButtonArt.enabled = true;
            percentOffLabel.text = Singleton<PurchaseManager>.Instance.GetPercentOff(PurchaseManager.SKUType.SpecialOfferUnlock)+"% OFF";
            // The full price shown for comparison comes from the separate book-unlock SKU.
            fullPriceLabel.text = Singleton<PurchaseManager>.Instance.GetPurchasableItem(PurchaseManager.SKUType.BookUnlock).localizedPriceString;
        }

        completeCallback = callOnComplete;
    }

    /// <summary>
    /// Values other than 0 and 1 are ignored.
    /// </summary>
    public override void Accept(int value)
    {
        if (value == 0)//buy full app
        {
            //we save this for later, because the dialog is still open - we can't clear (destroy) open dialogs until we get back to the event queue
            acceptedValue = value;
            Singleton<PurchaseManager>.Instance.PurchaseSKU(PurchaseManager.SKUType.SpecialOfferUnlock, PurchaseResult);
        }
        else if(value == 1)
        {
            base.Accept(value);
            if (completeCallback != null)
            {
                completeCallback(value);
            }
         }
    }

    void PurchaseResult(int notesAwarded)
    {
        //purchase went through
        if (notesAwarded > -1)
        {
            // Runs only for results of 0 or more; a negative result returns with this dialog still
            // open and nothing changed.
            Singleton<GameUnlockManager>.Instance.UnlockFullGame();

            //refresh since you might have just unlocked new equipment in the bonus book
            UIMainMenu menu = FindObjectOfType(typeof(UIMainMenu)) as UIMainMenu;
            if (menu)
            {
                menu.UpdateStatus();
            }

            //refresh level select, if it exists
            if (Singleton<LevelSelectManager>.Exists)
            {
                Singleton<LevelSelectManager>.Instance.UpdateLockStatusInWorld();
            }

            base.Accept(acceptedValue);


            // The follow-up dialog equips the awarded equipment only on choice 0, but
            // completeCallback receives 0 whichever button is pressed.
            Singleton<UIManager>.Instance.ShowDialog("UnlockedGameMessage", "AcceptButtonAlternate", "UnlockedGameEquipLaterButton", null, delegate(int value)
            {
                if (value == 0)
                {
                    equipAwardItemSound.Play();
                    Singleton<GameUnlockManager>.Instance.EquipAwardedEquipment();
                }

                if (completeCallback != null)
                {
                    completeCallback(0);
                }
            });
            Singleton<WindowManager>.Instance.HideDialog(this);
        }
    }
}
