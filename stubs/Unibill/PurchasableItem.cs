// Stand-in for the billing library Unibill: a product of the store's catalog.
public class PurchasableItem {
	public string Id;
	public string localizedPriceString;
	public decimal priceInLocalCurrency;

	public PurchasableItem(string id, decimal price) {
		Id = id;
		priceInLocalCurrency = price;
		localizedPriceString = "$" + price.ToString("0.00", System.Globalization.CultureInfo.InvariantCulture);
	}
}
