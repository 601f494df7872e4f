using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Listens to AppStoreManager events and forwards them to PaymentsManager
/// </summary>
public class AppStoreEventsListener : MonoBehaviour {
	public IAppStoreManager appStoreManager;
	public PaymentsManager paymentsManager;

	/// <summary>
	/// If no manager is assigned yet, nothing is subscribed until Configure is called.
	/// </summary>
	private void Awake() {
		SubscribeEvents();
	}

	private void OnDestroy() {
		UnsubscribeEvents();
	}

	public void Configure(IAppStoreManager appStoreManager, PaymentsManager paymentsManager) {
		// Detach from the current manager before the fields change, or the old one keeps calling
		// these handlers and a later Configure adds them a second time.
		UnsubscribeEvents();
		this.appStoreManager = appStoreManager;
		this.paymentsManager = paymentsManager;
		SubscribeEvents();
	}
	
	/// <summary>
	/// Subscribes to AppStoreManager events
	/// </summary>
	private void SubscribeEvents() {
		if (appStoreManager != null) {
			appStoreManager.OnProductsRequested += HandleOnProductsRequested;
			appStoreManager.OnTransactionFinished += HandleOnTransactionFinished;
		}
	}
	
	/// <summary>
	/// Unsubscribes from AppStoreManager events
	/// </summary>
	private void UnsubscribeEvents() {
		if (appStoreManager != null) {
			appStoreManager.OnProductsRequested -= HandleOnProductsRequested;
			appStoreManager.OnTransactionFinished -= HandleOnTransactionFinished;
		}
	}
	
	/// <summary>
	/// Handles products loaded event
	/// </summary>
	private void HandleOnProductsRequested(List<ProductInfo> products, bool success, string errorMsg) {
		// Without a payments manager the result is dropped, not queued.
		if (paymentsManager != null) {
			paymentsManager.LoadProductsResponse(products, success);
		}
	}
	
	/// <summary>
	/// Handles transaction finished event
	/// </summary>
	private void HandleOnTransactionFinished(string productId, bool success, string errorMsg) {
		if (paymentsManager != null) {
			paymentsManager.TransactionResponse(productId, success);
		}
	}
}
