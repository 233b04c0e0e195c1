using UnityEngine;

#region Using NGUI

#endregion

/// <summary>
/// All the arrays are matched to skus by index. Any array shorter than skus is skipped for the
/// missing entries.
/// </summary>
public class UICoinShoppe : UIDialogBox 
{
	public PurchaseManager.SKUType[]	skus			= null;
	public UILabel[]					skuLabels		= null;
	public UILabel[]					amountLabels	= null;
	public GameObject[]					skuUnavailableObjects = null;
	public GameObject[]					skuParentObjects	= null;
	public GameObject[]					saleObjects		= null;
	public UILabel[]					saleLabels	= null;

	public GameObject					freeOfferDialogPrefab	= null;

	void Start()
	{
		// determine if billing is available
		bool available = Singleton<BillingManager>.Instance.BillingAvailable;

		// go through all of the sku's and update appropriately
		for (int i = 0; i < skus.Length; i++)
		{
			PurchasableItem item = Singleton<PurchaseManager>.Instance.GetPurchasableItem(skus[i]);

			// Each SKU shows only when billing is available and the item exists. Otherwise its
			// unavailable object shows instead.
			if (available && item != null)
			{
				// enable the parent object
				if (skuParentObjects.Length > i)
					skuParentObjects[i].SetActive(true);
					
				// price label
				if (skuLabels.Length > i)
					skuLabels[i].text = item.localizedPriceString;
					
				// not available
				if (skuUnavailableObjects.Length > i)
					skuUnavailableObjects[i].SetActive(false);
					
				// item amouunt
				if (amountLabels.Length > i)
					amountLabels[i].text = Singleton<PurchaseManager>.Instance.GetAwardAmount(skus[i]).ToString("#,#");
					
				// if the sku is on sale then enable the sale object(s)
				if (Singleton<PurchaseManager>.Instance.GetOnSale(skus[i]))
				{
					// sale icon or whatever
					if (saleObjects.Length > i)
						saleObjects[i].SetActive(true);
						
					// sale label
					if (saleLabels.Length > i)
						saleLabels[i].text = string.Format(Localization.Localize("SalePercentOffFormat"), Singleton<PurchaseManager>.Instance.GetPercentOff(skus[i]));
				}
				else
				{
					if (saleObjects.Length > i)
						saleObjects[i].SetActive(false);
				}
			}
			else 
			{
				// not available

				// disable the parent
				if (skuParentObjects.Length > i)
					skuParentObjects[i].SetActive(false);

				// turn on the unavailable object				
				if (skuUnavailableObjects.Length > i)
					skuUnavailableObjects[i].SetActive(true);

				// no sale
				if (saleObjects.Length > i)
					saleObjects[i].SetActive(false);
			}
		}
	}

	/// <summary>
	/// -1 opens the free offer dialog. 0 to skus.Length-1 buys that SKU and keeps the shop open.
	/// Any other value closes through the base class.
	/// </summary>
	public override void Accept (int value)
	{
		if (value == -1)
		{
			// free offer
			// spawn the free popup
			GameObject dialogObj=Singleton<UIManager>.Instance.SpawnPrefab(freeOfferDialogPrefab);
			UIDialogBox freeOfferDialog=dialogObj.GetComponent<UIDialogBox>();
			Singleton<WindowManager>.Instance.ShowDialog(freeOfferDialog);
		}
		else if (value < skus.Length)
		{
			// make a purchase!
			Singleton<PurchaseManager>.Instance.PurchaseSKU(skus[value],PurchaseCompleted);
		}
		else
		{
			base.Accept(value);
		}
	}

	/// <summary>
	/// Nothing is shown when amountAwarded is zero or less.
	/// </summary>
	void PurchaseCompleted(int amountAwarded)
	{
		// show some cool to demonstrate amount awarded
		if (amountAwarded > 0)
		{
			// "#,#" groups thousands, so 12000 shows as "12,000".
			string message = string.Format(Localization.Localize("GotNotesFormat"), amountAwarded.ToString("#,#"));
			Singleton<UIManager>.Instance.ShowDialog(
				message, "AcceptButton",
				 null,
				 null,
				 (selectedValue) => {
				 		Singleton<UISoundPlayer>.Instance.PlayConfirm();
				 });
		}
	}
}
