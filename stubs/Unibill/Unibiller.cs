// Stand-in for the billing library Unibill: the store always answers unpaid. A purchase fails
// unless a test has paid for it first with MarkPaidForTest; nothing else marks anything paid.
using System;
using System.Collections.Generic;
using Unibill.Impl;

public static class Unibiller {
	public static BillingPlatform BillingPlatform = BillingPlatform.GooglePlay;

	public static event Action<PurchasableItem> onPurchaseComplete;
	public static event Action<PurchasableItem> onPurchaseFailed;
	public static event Action<bool> onTransactionsRestored;

	public static bool Initialised { get; private set; }

	private static readonly PurchasableItem[] catalog = new PurchasableItem[] {
		new PurchasableItem("unlock_special_offer", 0.99m),
		new PurchasableItem("unlock_book", 2.99m),
		new PurchasableItem("unlock_special_offer_alt", 0.99m),
		new PurchasableItem("unlock_book_alt", 2.99m),
		new PurchasableItem("notes_small", 0.99m),
		new PurchasableItem("notes_medium", 2.99m),
		new PurchasableItem("notes_large", 4.99m)
	};

	private static Dictionary<string, int> purchaseCounts = new Dictionary<string, int>();
	private static Dictionary<string, int> unclaimedPayments = new Dictionary<string, int>();

	private static bool storeReachable = true;

	/// <summary>Starts billing; it stays uninitialised while the store can't be reached.</summary>
	public static void Initialise() {
		Initialised = storeReachable;
	}

	public static PurchasableItem GetPurchasableItemById(string id) {
		for (int i = 0; i < catalog.Length; i++) {
			if (catalog[i].Id == id) {
				return catalog[i];
			}
		}
		return null;
	}

	/// <summary>Completed purchases of the item, as the store records them.</summary>
	public static int GetPurchaseCount(PurchasableItem item) {
		int count;
		return item != null && purchaseCounts.TryGetValue(item.Id, out count) ? count : 0;
	}

	/// <summary>
	/// Completes only when a test paid for this purchase (MarkPaidForTest); fails otherwise.
	/// </summary>
	public static void initiatePurchase(PurchasableItem item) {
		int unclaimed;
		if (item != null && unclaimedPayments.TryGetValue(item.Id, out unclaimed) && unclaimed > 0) {
			unclaimedPayments[item.Id] = unclaimed - 1;
			if (onPurchaseComplete != null) onPurchaseComplete(item);
		} else {
			if (onPurchaseFailed != null) onPurchaseFailed(item);
		}
	}

	/// <summary>
	/// Asks the store for past purchases: it reports what it has recorded, nothing new.
	/// </summary>
	public static void restoreTransactions() {
		if (onTransactionsRestored != null) onTransactionsRestored(true);
	}

	/// <summary>
	/// For tests only: records one payment for the item, so the store counts it purchased and the
	/// next purchase of it completes.
	/// </summary>
	public static void MarkPaidForTest(string id) {
		int count;
		purchaseCounts.TryGetValue(id, out count);
		purchaseCounts[id] = count + 1;
		unclaimedPayments.TryGetValue(id, out count);
		unclaimedPayments[id] = count + 1;
	}

	/// <summary>
	/// For tests only: the app before a new start: billing is not initialised and no earlier
	/// listener hears the store; reachable says whether the next Initialise reaches the store.
	/// </summary>
	public static void RestartForTest(bool reachable) {
		Initialised = false;
		storeReachable = reachable;
		onPurchaseComplete = null;
		onPurchaseFailed = null;
		onTransactionsRestored = null;
	}

	/// <summary>For tests only: forgets every payment.</summary>
	public static void ResetForTest() {
		purchaseCounts.Clear();
		unclaimedPayments.Clear();
	}
}
