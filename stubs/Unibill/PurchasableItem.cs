// Stand-in for the billing library Unibill: a product of the store's catalog.
public class PurchasableItem {
	public string Id;
	public string localizedTitle;
	public string localizedPriceString;
	public decimal priceInLocalCurrency;
	/// <summary>Consumables (note packs) can be bought again; non-consumables (unlocks) once.</summary>
	public bool consumable;

	public PurchasableItem(string id, string title, decimal price, bool consumable) {
		Id = id;
		localizedTitle = title;
		priceInLocalCurrency = price;
		localizedPriceString = "$" + price.ToString("0.00", System.Globalization.CultureInfo.InvariantCulture);
		this.consumable = consumable;
	}
}
