using UnityEngine;
using System;

/// <summary>
/// Starts the store's billing and restores past purchases.
/// </summary>
public class BillingManager : Singleton<BillingManager> {
	private Action<bool> restoreCallback;

	void Awake() {
		Unibiller.onTransactionsRestored += TransactionsRestored;
		Unibiller.Initialise();
	}

	void OnDestroy() {
		Unibiller.onTransactionsRestored -= TransactionsRestored;
	}

	/// <summary>
	/// True once the store's billing has started.
	/// </summary>
	public bool BillingAvailable {
		get {
			return Unibiller.Initialised;
		}
	}

	/// <summary>
	/// Asks the store for past purchases; callback, when given, gets whether it succeeded.
	/// </summary>
	public void RestoreTransactions(Action<bool> callback) {
		restoreCallback = callback;
		Unibiller.restoreTransactions();
	}

	void TransactionsRestored(bool success) {
		Logger.Log("Transactions restored: " + success);
		if (success) {
			// A restored full-game unlock is granted once the backend has synced.
			Singleton<GameUnlockManager>.Instance.TransactionsRestored();
		}
		Action<bool> callback = restoreCallback;
		restoreCallback = null;
		if (callback != null) {
			callback(success);
		}
	}
}
