using UnityEngine;
using System;

/// <summary>
/// The game's store products: the full-game unlocks and the note packs, bought through the store's
/// billing. A completed note pack adds its notes to the wallet.
/// </summary>
public class PurchaseManager : Singleton<PurchaseManager> {
	public enum SKUType {
		SpecialOfferUnlock,
		BookUnlock,
		SpecialOfferUnlockAlt,
		BookUnlockAlt,
		NotesSmall,
		NotesMedium,
		NotesLarge
	}

	private class SKUInfo {
		public SKUType sku;
		public string id;
		public int awardAmount;
		/// <summary>The SKU this one is a discount of; the percent off is measured against it.</summary>
		public SKUType fullPriceSku;

		public SKUInfo(SKUType sku, string id, int awardAmount, SKUType fullPriceSku) {
			this.sku = sku;
			this.id = id;
			this.awardAmount = awardAmount;
			this.fullPriceSku = fullPriceSku;
		}
	}

	private static readonly SKUInfo[] skus = new SKUInfo[] {
		new SKUInfo(SKUType.SpecialOfferUnlock, "unlock_special_offer", 0, SKUType.BookUnlock),
		new SKUInfo(SKUType.BookUnlock, "unlock_book", 0, SKUType.BookUnlock),
		new SKUInfo(SKUType.SpecialOfferUnlockAlt, "unlock_special_offer_alt", 0, SKUType.BookUnlockAlt),
		new SKUInfo(SKUType.BookUnlockAlt, "unlock_book_alt", 0, SKUType.BookUnlockAlt),
		new SKUInfo(SKUType.NotesSmall, "notes_small", 1000, SKUType.NotesSmall),
		new SKUInfo(SKUType.NotesMedium, "notes_medium", 3500, SKUType.NotesMedium),
		new SKUInfo(SKUType.NotesLarge, "notes_large", 7500, SKUType.NotesLarge)
	};

	private Action<int> purchaseCallback;

	void Awake() {
		// Billing must be started before anything is bought.
		BillingManager billing = Singleton<BillingManager>.Instance;
		Unibiller.onPurchaseComplete += PurchaseComplete;
		Unibiller.onPurchaseFailed += PurchaseFailed;
	}

	void OnDestroy() {
		Unibiller.onPurchaseComplete -= PurchaseComplete;
		Unibiller.onPurchaseFailed -= PurchaseFailed;
	}

	private SKUInfo GetInfo(SKUType sku) {
		for (int i = 0; i < skus.Length; i++) {
			if (skus[i].sku == sku) {
				return skus[i];
			}
		}
		return null;
	}

	/// <summary>
	/// The store's product for the SKU, null when the store does not list it.
	/// </summary>
	public PurchasableItem GetPurchasableItem(SKUType sku) {
		SKUInfo info = GetInfo(sku);
		return info != null ? Unibiller.GetPurchasableItemById(info.id) : null;
	}

	/// <summary>
	/// True when the store records the SKU as bought.
	/// </summary>
	public bool GetPurchased(SKUType sku) {
		PurchasableItem item = GetPurchasableItem(sku);
		return item != null && Unibiller.GetPurchaseCount(item) > 0;
	}

	/// <summary>
	/// Notes a purchase of the SKU adds to the wallet (0 for the unlocks).
	/// </summary>
	public int GetAwardAmount(SKUType sku) {
		SKUInfo info = GetInfo(sku);
		return info != null ? info.awardAmount : 0;
	}

	/// <summary>
	/// Whole percent the SKU's price is below the SKU it discounts; 0 when not discounted.
	/// </summary>
	public int GetPercentOff(SKUType sku) {
		SKUInfo info = GetInfo(sku);
		if (info == null || info.fullPriceSku == sku) {
			return 0;
		}
		PurchasableItem item = GetPurchasableItem(sku);
		PurchasableItem full = GetPurchasableItem(info.fullPriceSku);
		if (item == null || full == null || full.priceInLocalCurrency <= 0m || item.priceInLocalCurrency >= full.priceInLocalCurrency) {
			return 0;
		}
		return (int)Math.Round(100m * (1m - item.priceInLocalCurrency / full.priceInLocalCurrency));
	}

	public bool GetOnSale(SKUType sku) {
		return GetPercentOff(sku) > 0;
	}

	/// <summary>
	/// Buys the SKU through the store. callback gets the notes awarded (0 for an unlock) when the
	/// purchase completes, -1 when it fails.
	/// </summary>
	public void PurchaseSKU(SKUType sku, Action<int> callback) {
		PurchasableItem item = GetPurchasableItem(sku);
		if (item == null) {
			Logger.Log("Can't purchase " + sku + ": not in the store.");
			if (callback != null) {
				callback(-1);
			}
			return;
		}
		purchaseCallback = callback;
		Unibiller.initiatePurchase(item);
	}

	void PurchaseComplete(PurchasableItem item) {
		int award = 0;
		for (int i = 0; i < skus.Length; i++) {
			if (skus[i].id == item.Id) {
				award = skus[i].awardAmount;
			}
		}
		Logger.Log("Purchase complete: " + item.Id);
		if (award > 0) {
			Singleton<InventoryManager>.Instance.AddNotes(award);
		}
		Action<int> callback = purchaseCallback;
		purchaseCallback = null;
		if (callback != null) {
			callback(award);
		}
	}

	void PurchaseFailed(PurchasableItem item) {
		Logger.Log("Purchase failed: " + (item != null ? item.Id : "unknown item"));
		Action<int> callback = purchaseCallback;
		purchaseCallback = null;
		if (callback != null) {
			callback(-1);
		}
	}
}
