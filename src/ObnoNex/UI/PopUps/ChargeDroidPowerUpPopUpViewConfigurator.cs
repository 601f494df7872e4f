/*
 * Disables the fill button when a virtual purchase completes whose payment id matches the store
 * info this popup shows; purchases with other ids, or arriving while no info is set, are ignored.
 */
using UnityEngine;
using UnityEngine.UI;

namespace ObnoNex.UI.PopUps
{
	public class ChargeDroidPowerUpPopUpViewConfigurator : VirtualPurchaseWindowConfigurator
	{
		[SerializeField] protected Button fillButton;

		private void Start()
		{
			PaymentsManager.OnVirtualProductPurchased += HandleOnVirtualProductPurchased;
		}

		private void OnDestroy()
		{
			PaymentsManager.OnVirtualProductPurchased -= HandleOnVirtualProductPurchased;
		}

		private void HandleOnVirtualProductPurchased(string virtualPaymentId, int cost)
		{
			if (CurrentVirtualStoreInfo == null) { return; }

			if (CurrentVirtualStoreInfo.virtualPaymentId == virtualPaymentId)
			{
				fillButton.interactable = false;
			}
		}
	}
}
