/*
 * Fills a shop button's labels from the item database price entry for its tournament sku, for
 * example amount 50 as "+50" and price 1200 as "1,200". A label keeps its existing text when the
 * entry is missing or its value is not positive.
 */
using UnityEngine;

public class TournamentLivesButton : MonoBehaviour
{
    public TournamentManager.TournamentSku skuName;
    public UILabel amountLabel;
    public UILabel priceLabel;    
    
	void Start()
	{
        ItemDatabase.ItemInfo.PriceInfo skuInfo = null;
        int amount = -1;
        int price = -1;
        skuInfo = Singleton<ItemDatabase>.Instance.GetPrice(Singleton<TournamentManager>.Instance.GetSkuName(skuName));
        if (skuInfo != null)
        {
            amount = skuInfo.amount;
            price = skuInfo.price;
        }
        if (amount>0)
        {
        	amountLabel.text = "+"+amount.ToString("#,#");
        }
        if (price>0)
        {
            priceLabel.text = price.ToString("#,#");
        }
	}
}
