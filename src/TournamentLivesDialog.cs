/*
 * Purchase dialog for tournament lives: button values 0, 1 and 2 pick SKU1, SKU2 and SKU3, whose
 * database price entry gives the amount of lives and the price. A successful BuyTournamentLives
 * plays the confirm sound; a failed one opens the money shop dialog on top.
 */
using UnityEngine;

public class TournamentLivesDialog : UIDialogBox
{

    public GameObject moneyShopUI;
    // strings
    public string needMoreMoneyText;
    public string acceptText;
    public UISprite bestDealSprite;
    
	void Start()
	{
        // Unity's object test skips a missing sprite; the sprite name itself is looked up through
        // Localization.
        if (bestDealSprite)
        {
            bestDealSprite.spriteName = Localization.Localize("BestDealGraphic");
        }
	}	
    
    public override void Accept(int value)
    {
        ItemDatabase.ItemInfo.PriceInfo skuInfo = null;
        int amount = 0;
        int price = 0;
        switch(value)
        {
            case 0:
            skuInfo = Singleton<ItemDatabase>.Instance.GetPrice(Singleton<TournamentManager>.Instance.GetSkuName(TournamentManager.TournamentSku.SKU1));
            break;
            case 1:
            skuInfo = Singleton<ItemDatabase>.Instance.GetPrice(Singleton<TournamentManager>.Instance.GetSkuName(TournamentManager.TournamentSku.SKU2));
            break;
            case 2:
            skuInfo = Singleton<ItemDatabase>.Instance.GetPrice(Singleton<TournamentManager>.Instance.GetSkuName(TournamentManager.TournamentSku.SKU3));
            break;
        }
        // Any other value leaves skuInfo null, so the assert fires and amount and price both stay
        // 0.
        Logger.Assert(skuInfo != null, "Tried to purchase sku which doesn't exist!");
        if (skuInfo!=null)
        {
            amount = skuInfo.amount;
            price = skuInfo.price;
        }

        if (Singleton<InventoryManager>.Instance.BuyTournamentLives(amount, price))
        {
            Singleton<UISoundPlayer>.Instance.PlayConfirm();
        }
        else
        {
            // trigger money dialog box
            GameObject go = Singleton<UIManager>.Instance.SpawnPrefab(moneyShopUI);
            UIDialogBox ubox = go.GetComponent<UIDialogBox>();
			Singleton<WindowManager>.Instance.ShowDialog(ubox);
        }
    }
}
