/*
 * Shows the unlock-full-game offer dialog and runs its purchase flow. Start fills the award text,
 * picks a movie or a picture slideshow, and prices the offer; Update re-prices every frame until
 * the special offer is found expired, then advances the slideshow. UpdateOffer either shows the
 * discounted special-offer price with its countdown, or falls back to the regular unlock price.
 * Accept buys whichever SKU is current, and PurchaseResult unlocks the game, refreshes menus and
 * shows the award prompt. Both CloseWithValue and the award prompt call the callback stored by
 * Setup, so Setup should run before the dialog can close.
 */
using System;
using UnityEngine;

public class UIUnlockFullGameScreen : UIDialogBox
{
	public UILabel countdownTimerLabel;
	public GameObject[] saleOfferObjects;
	public GameObject[] specialOfferObjects;
	public GameObject[] originalPriceObjects;
	public UISprite acceptButtonArt;
	public UILabel currentPriceLabel;
	public UILabel percentOffLabel;
	public UILabel fullPriceLabel;
	public AudioSet equipAwardItemSound;
	public UILabel awardDescriptionLabel;
	public Focusable acceptButtonFocus;
	public Focusable cancelButtonFocus;
	public GameObject movieVersion;
	public GameObject slideshowVersion;
	public UITexture slideshowTexture;
	public Texture2D[] slideshowTextures;
	public AudioSet changeSlideshowSFX;
	/// <summary>
	/// Button value held from Accept until the purchase answers, so PurchaseResult can pass it on
	/// to base.Accept.
	/// </summary>
	private int acceptedValue;
	public float slideshowTimeBetweenPictures;
	/// <summary>
	/// Absolute Time.time at which the next picture is due, not a countdown.
	/// </summary>
	private float slideshowTimer;
	private bool slideshowOn;
	private int slideshowIndex;
	/// <summary>
	/// Set once the expired-offer branch has run; after that Update stops calling UpdateOffer,
	/// since that branch's state does not change by itself.
	/// </summary>
	private bool offerInvalid;
	private Action completeCallback;

	public void Setup(Action onCompleteCallback)
	{
		completeCallback = onCompleteCallback;
	}

	private void Awake()
	{
		movieVersion.SetActive(false);
		slideshowVersion.SetActive(true);
	}

	private void Start()
	{
		UpdateOffer();
		string format = Localization.Localize("UnlockDescript1");
		awardDescriptionLabel.text = string.Format(format, Singleton<GameUnlockManager>.Instance.UnlockGameNoteAward, Singleton<GameUnlockManager>.Instance.UnlockGameTournamentLivesAward);
		// Devices whose graphics device name contains "Adreno" get the slideshow; all others get
		// the movie.
		bool useMovie = true;
		if (SystemInfo.graphicsDeviceName.Contains("Adreno"))
		{
			useMovie = false;
		}
		if (!useMovie)
		{
			movieVersion.SetActive(false);
			slideshowVersion.SetActive(true);
			// The slideshow starts on a random picture, so every visit need not open on the same
			// one.
			slideshowIndex = UnityEngine.Random.Range(0, slideshowTextures.Length);
			slideshowTexture.mainTexture = slideshowTextures[slideshowIndex];
			slideshowOn = true;
			slideshowTimer = Time.time + slideshowTimeBetweenPictures;
		}
		else
		{
			slideshowVersion.SetActive(false);
			movieVersion.SetActive(true);
			slideshowOn = false;
		}
	}

	private void Update()
	{
		if (!offerInvalid)
		{
			UpdateOffer();
		}
		// Example with 3 textures: index 2 becomes 3, which is over the last index 2, so it wraps
		// to 0.
		if (slideshowOn && slideshowTimer < Time.time)
		{
			slideshowIndex++;
			if (slideshowIndex > slideshowTextures.Length - 1)
			{
				slideshowIndex = 0;
			}
			slideshowTexture.mainTexture = slideshowTextures[slideshowIndex];
			changeSlideshowSFX.Play();
			slideshowTimer = Time.time + slideshowTimeBetweenPictures;
		}
	}

	private void UpdateOffer()
	{
		// Nothing is refreshed once the game is unlocked, so the labels keep their last values.
		if (Singleton<InventoryManager>.Instance.GetUnlockedFullGame())
		{
			return;
		}
		if (!Singleton<InventoryManager>.Instance.GetEvent(InventoryManager.SpecialEvents.SPECIAL_OFFER_EXPIRED))
		{
			PurchasableItem purchasableItem = Singleton<PurchaseManager>.Instance.GetPurchasableItem(PurchaseManager.SKUType.SpecialOfferUnlock);
			// A missing item or an empty price string counts as unpriced: the accept art is
			// hidden, all three offer groups are hidden, and focus moves from accept to cancel.
			if (purchasableItem == null || purchasableItem.localizedPriceString == null || purchasableItem.localizedPriceString == string.Empty)
			{
				currentPriceLabel.text = Localization.Localize("CostUnavailable");
				if (acceptButtonFocus != null && acceptButtonFocus.Focused)
				{
					acceptButtonFocus.Defocus(Focusable.Direction.None);
					cancelButtonFocus.Focus(Focusable.Direction.None);
				}
				acceptButtonArt.enabled = false;
				for (int i = 0; i < saleOfferObjects.Length; i++)
				{
					saleOfferObjects[i].SetActive(false);
				}
				for (int j = 0; j < specialOfferObjects.Length; j++)
				{
					specialOfferObjects[j].SetActive(false);
				}
				for (int k = 0; k < originalPriceObjects.Length; k++)
				{
					originalPriceObjects[k].SetActive(false);
				}
				return;
			}
			currentPriceLabel.text = purchasableItem.localizedPriceString;
			for (int l = 0; l < saleOfferObjects.Length; l++)
			{
				saleOfferObjects[l].SetActive(true);
			}
			for (int m = 0; m < specialOfferObjects.Length; m++)
			{
				specialOfferObjects[m].SetActive(true);
			}
			for (int n = 0; n < originalPriceObjects.Length; n++)
			{
				originalPriceObjects[n].SetActive(true);
			}
			acceptButtonArt.enabled = true;
			// A negative remaining time flags the offer as expired; this frame still shows the
			// special price, and the next UpdateOffer call takes the regular-price branch.
			if (Singleton<GameUnlockManager>.Instance.GetRemainingOfferTime() < 0L)
			{
				Singleton<InventoryManager>.Instance.SetEvent(InventoryManager.SpecialEvents.SPECIAL_OFFER_EXPIRED, true);
			}
			else
			{
				countdownTimerLabel.text = Singleton<UIManager>.Instance.UpdateOfferCountdown();
			}
			// The percentage text is built here with a literal suffix rather than a localized
			// format.
			percentOffLabel.text = Singleton<PurchaseManager>.Instance.GetPercentOff(PurchaseManager.SKUType.SpecialOfferUnlock) + "% OFF";
			fullPriceLabel.text = Singleton<PurchaseManager>.Instance.GetPurchasableItem(PurchaseManager.SKUType.BookUnlock).localizedPriceString;
			return;
		}
		offerInvalid = true;
		PurchasableItem purchasableItem2 = Singleton<PurchaseManager>.Instance.GetPurchasableItem(PurchaseManager.SKUType.BookUnlock);
		if (purchasableItem2 == null || purchasableItem2.localizedPriceString == null || purchasableItem2.localizedPriceString == string.Empty)
		{
			currentPriceLabel.text = Localization.Localize("CostUnavailable");
			if (acceptButtonFocus != null && acceptButtonFocus.Focused)
			{
				acceptButtonFocus.Defocus(Focusable.Direction.None);
				cancelButtonFocus.Focus(Focusable.Direction.None);
			}
			acceptButtonArt.enabled = false;
			for (int num = 0; num < saleOfferObjects.Length; num++)
			{
				saleOfferObjects[num].SetActive(false);
			}
		}
		else
		{
			currentPriceLabel.text = purchasableItem2.localizedPriceString;
			acceptButtonArt.enabled = true;
			// On the regular price, the sale badge shows only when the regular SKU has a discount
			// above 0.
			if (Singleton<PurchaseManager>.Instance.GetPercentOff(PurchaseManager.SKUType.BookUnlock) > 0)
			{
				for (int num2 = 0; num2 < saleOfferObjects.Length; num2++)
				{
					saleOfferObjects[num2].SetActive(true);
				}
				percentOffLabel.text = Singleton<PurchaseManager>.Instance.GetPercentOff(PurchaseManager.SKUType.BookUnlock) + "% OFF";
			}
			else
			{
				for (int num3 = 0; num3 < saleOfferObjects.Length; num3++)
				{
					saleOfferObjects[num3].SetActive(false);
				}
			}
		}
		for (int num4 = 0; num4 < originalPriceObjects.Length; num4++)
		{
			originalPriceObjects[num4].SetActive(false);
		}
		for (int num5 = 0; num5 < specialOfferObjects.Length; num5++)
		{
			specialOfferObjects[num5].SetActive(false);
		}
	}

	public override void Accept(int value)
	{
		// Value 0 starts a purchase and value 1 goes straight to the base handling; other values
		// are ignored. The SKU bought follows the same expired flag that UpdateOffer uses.
		if (value == 0)
		{
			acceptedValue = value;
			if (!Singleton<InventoryManager>.Instance.GetEvent(InventoryManager.SpecialEvents.SPECIAL_OFFER_EXPIRED))
			{
				Singleton<PurchaseManager>.Instance.PurchaseSKU(PurchaseManager.SKUType.SpecialOfferUnlock, PurchaseResult);
			}
			else
			{
				Singleton<PurchaseManager>.Instance.PurchaseSKU(PurchaseManager.SKUType.BookUnlock, PurchaseResult);
			}
		}
		else if (value == 1)
		{
			base.Accept(value);
		}
	}

	protected override void CloseWithValue(int value)
	{
		// Only value 1 leads on to the tournament prompt; for any other value the callback is not
		// called here.
		if (value != 1)
		{
			return;
		}
		// The callback runs whichever button is chosen; only button 0 then goes to the tournament.
		Singleton<UIManager>.Instance.ShowDialog("PushTournamentMode", "PlayTournamentNow", "CancelButton", null, delegate(int dialogValue)
		{
			if (completeCallback != null)
			{
				completeCallback();
			}
			if (dialogValue == 0)
			{
				Singleton<GameProgression>.Instance.GoToTournament();
			}
		});
	}

	private void PurchaseResult(int notesAwarded)
	{
		// Results of -1 or below leave the dialog open and change nothing, so the player can try
		// again.
		if (notesAwarded > -1)
		{
			Singleton<GameUnlockManager>.Instance.UnlockFullGame();
			// The main menu and level select may be absent, so each is refreshed only if found.
			UIMainMenu uIMainMenu = UnityEngine.Object.FindObjectOfType(typeof(UIMainMenu)) as UIMainMenu;
			if ((bool)uIMainMenu)
			{
				uIMainMenu.UpdateStatus();
			}
			if (Singleton<LevelSelectManager>.Exists)
			{
				Singleton<LevelSelectManager>.Instance.UpdateLockStatusInWorld();
			}
			base.Accept(acceptedValue);
			// Button 0 equips the awarded items with a sound; either answer then runs the
			// callback.
			Singleton<UIManager>.Instance.ShowDialog("UnlockedGameMessage", "AcceptButtonAlternate", "UnlockedGameEquipLaterButton", null, delegate(int value)
			{
				if (value == 0)
				{
					equipAwardItemSound.Play();
					Singleton<GameUnlockManager>.Instance.EquipAwardedEquipment();
				}
				if (completeCallback != null)
				{
					completeCallback();
				}
			});
			Singleton<WindowManager>.Instance.HideDialog(this);
		}
	}
}
