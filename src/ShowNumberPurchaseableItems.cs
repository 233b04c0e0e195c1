using UnityEngine;

// Display the number of items the player can buy with the cash they have.
public class ShowNumberPurchaseableItems : MonoBehaviour
{
    public UILabel amountLabel;                 // Reference to the UILabel to be updated with the amount.
    public GameObject notificationIcon;         // Icon to show when there is at least one thing to purchase.

    // Set the UILabel.
    void OnEnable()
    {
        // The icon starts hidden so it stays hidden unless something affordable is found.
        notificationIcon.SetActive(false);
        int wallet = Singleton<InventoryManager>.Instance.GetWallet();
        int count = 0;
        string[] itemNames = Singleton<ItemDatabase>.Instance.GetItemNames();
        for( int i = 0; i < itemNames.Length; ++i)
        {
            ItemDatabase.ItemInfo item = Singleton<ItemDatabase>.Instance.Get( itemNames[i] );
            // An item counts only if it has price and attach info, a positive price, is not owned,
            // is not tournament-only, and costs no more than the wallet. Items without attach info
            // are skipped.
            if( item.priceInfo != null &&		                                // Has price information
                item.priceInfo.price > 0 &&						                // Has a non zero price
                item.attachInfo != null &&					                    // Has attachment information
                !Singleton<InventoryManager>.Instance.GetOwned( itemNames[i] ) &&	// Not owned
                !item.attachInfo.tournamentExclusive &&				            // Not a tournament only item
                item.priceInfo.price <= wallet )					            // Affordable
            {
                ++count;
            }
        }
        if(0 == count)
        {
            notificationIcon.SetActive(false);
            // The label is left empty instead of showing "0" when nothing can be bought.
            amountLabel.text = string.Empty;
        }
        else
        {
            notificationIcon.SetActive(true);
            amountLabel.text = count.ToString();
        }
    }
}
