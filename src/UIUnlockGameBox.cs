/*
 * Keeps the unlock-game box in a menu in step with the unlock timer and the offers. At most once
 * per second of real time, Update hides the box until the timer has started, then shows either the
 * special offer with its countdown or the regular unlock with an optional sale badge. Once the
 * game is unlocked, at load or later, the component and the box are destroyed.
 */
using UnityEngine;

public class UIUnlockGameBox : MonoBehaviour
{
	public GameObject unlockFullGameObject;
	public UILabel countdownTimerLabel;
	public UILabel percentOffLabel;
	public UILabel titleLabel;
	public GameObject[] saleOfferObjects;
	public GameObject[] specialOfferObjects;
	public GameObject[] hideDuringSaleObjects;
	/// <summary>
	/// Realtime of the last check; it starts at 0, so the first check waits until more than 1 s
	/// after startup.
	/// </summary>
	private float lastCheck;

	private void Awake()
	{
		// Destroys the component as well as the box, so Update never runs after an unlock.
		if (Singleton<InventoryManager>.Instance.GetUnlockedFullGame())
		{
			UnityEngine.Object.Destroy(this);
			UnityEngine.Object.Destroy(unlockFullGameObject);
		}
	}

	private void Update()
	{
		if (!(Time.realtimeSinceStartup - lastCheck > 1f))
		{
			return;
		}
		lastCheck = Time.realtimeSinceStartup;
		if (!Singleton<GameUnlockManager>.Instance.TimerStarted())
		{
			unlockFullGameObject.SetActive(false);
			return;
		}
		// TimerStarted is true here, so this branch really tests only that the game is still
		// locked.
		if (!Singleton<InventoryManager>.Instance.GetUnlockedFullGame() && Singleton<GameUnlockManager>.Instance.TimerStarted())
		{
			unlockFullGameObject.SetActive(true);
			if (!Singleton<InventoryManager>.Instance.GetEvent(InventoryManager.SpecialEvents.SPECIAL_OFFER_EXPIRED))
			{
				// On the check that finds the time run out, only the flag is set; the
				// special-offer objects and title stay until the next check, one second later,
				// takes the regular branch.
				if (Singleton<GameUnlockManager>.Instance.GetRemainingOfferTime() < 0L)
				{
					Singleton<InventoryManager>.Instance.SetEvent(InventoryManager.SpecialEvents.SPECIAL_OFFER_EXPIRED, true);
				}
				else
				{
					countdownTimerLabel.text = Singleton<UIManager>.Instance.UpdateOfferCountdown();
					percentOffLabel.text = string.Format(Localization.Localize("SalePercentOffFormat"), Singleton<PurchaseManager>.Instance.GetPercentOff(PurchaseManager.SKUType.SpecialOfferUnlock));
				}
				for (int i = 0; i < specialOfferObjects.Length; i++)
				{
					specialOfferObjects[i].SetActive(true);
				}
				for (int j = 0; j < hideDuringSaleObjects.Length; j++)
				{
					hideDuringSaleObjects[j].SetActive(false);
				}
				titleLabel.text = Localization.Localize("UnlockBooksTitle");
				return;
			}
			// The sale badge appears only for a discount above 0 on the regular SKU; hidden
			// objects come back and special-offer objects go.
			if (Singleton<PurchaseManager>.Instance.GetPercentOff(PurchaseManager.SKUType.BookUnlock) > 0)
			{
				for (int k = 0; k < saleOfferObjects.Length; k++)
				{
					saleOfferObjects[k].SetActive(true);
				}
				percentOffLabel.text = string.Format(Localization.Localize("SalePercentOffFormat"), Singleton<PurchaseManager>.Instance.GetPercentOff(PurchaseManager.SKUType.BookUnlock));
			}
			else
			{
				for (int l = 0; l < saleOfferObjects.Length; l++)
				{
					saleOfferObjects[l].SetActive(false);
				}
			}
			for (int m = 0; m < hideDuringSaleObjects.Length; m++)
			{
				hideDuringSaleObjects[m].SetActive(true);
			}
			for (int n = 0; n < specialOfferObjects.Length; n++)
			{
				specialOfferObjects[n].SetActive(false);
			}
			titleLabel.text = Localization.Localize("UnlockBooksTitleAlt");
		}
		else if (Singleton<InventoryManager>.Instance.GetUnlockedFullGame())
		{
			UnityEngine.Object.Destroy(this);
			UnityEngine.Object.Destroy(unlockFullGameObject);
		}
	}
}
