/*
 * Controls the store window: it starts purchases, rebuilds the store after a purchase and closes
 * the window. Awake takes the StoreWindowConfigurator on the same object and subscribes to both
 * store button events and to purchase completion; OnDestroy unsubscribes them. A tap is passed to
 * the payments manager, and when it reports a completed purchase, fresh item data is fetched and
 * handed to the configurator. Closing goes back through the WindowManager, and is put off when the
 * manager is busy.
 */
using System.Collections.Generic;
using UnityEngine;
using ElmeNex.Core.Utils;
using ObnoNex.AppManager;
using ObnoNex.UI.Windows.Store;

namespace ObnoNex.UI.Windows.Store
{
    public class StoreWindowLogic : StarWarsWindowLogic
    {
        public static event System.Action OnStoreClosed;

        /// <summary>
        /// Awake overwrites this with GetComponent, so any Inspector value is replaced.
        /// </summary>
        public StoreWindowConfigurator windowConfigurator;

        /// <summary>
        /// Set when Continue cannot navigate yet; Update and the ShopPopup entry animation both act
        /// on it.
        /// </summary>
        protected bool pendingContinue;

        private void Awake()
        {
            windowConfigurator = GetComponent<StoreWindowConfigurator>();

            SingleStoreItemPopUpButton.OnStoreItemButtonPushed += HandleOnStoreItemButtonPushed;
            BundleStoreItemPopUpButton.OnStoreItemButtonPushed += HandleOnStoreItemButtonPushed;
            PaymentsManager.OnAppStoreProductPurchased += HandleOnAppStoreProductPurchased;
        }
        private void OnDestroy()
        {
            SingleStoreItemPopUpButton.OnStoreItemButtonPushed -= HandleOnStoreItemButtonPushed;
            BundleStoreItemPopUpButton.OnStoreItemButtonPushed -= HandleOnStoreItemButtonPushed;
            PaymentsManager.OnAppStoreProductPurchased -= HandleOnAppStoreProductPurchased;
        }

        /// <summary>
        /// Retries a deferred Continue once the WindowManager is ready, then clears the flag.
        /// </summary>
        private void Update()
        {
            if (pendingContinue && Singleton<WindowManager>.Instance.IsReady)
            {
                Singleton<WindowManager>.Instance.Back(true, NavigationActionPriority.ExecuteIfReady);
                pendingContinue = false;
            }
        }

        /// <summary>
        /// Only this immediate path raises OnStoreClosed; the deferred paths only navigate back.
        /// </summary>
        public void Continue()
        {
            if (Singleton<WindowManager>.Instance.IsReady)
            {
                Singleton<WindowManager>.Instance.Back(true, NavigationActionPriority.ExecuteIfReady);
                if (OnStoreClosed != null)
                {
                    OnStoreClosed();
                }
            }
            else
            {
                pendingContinue = true;
            }
        }


        protected override void WindowAnimationEnded(Window window, GUIAnimationContext guiAnimationContext)
        {
            if (window.WindowId == WindowId.ShopPopup)
            {
                if (guiAnimationContext == GUIAnimationContext.Exit)
                {
                }
                else if (guiAnimationContext == GUIAnimationContext.Entry)
                {
                    // A close asked for while the entry animation played is carried out when it
                    // ends.
                    if (pendingContinue)
                    {
                        Singleton<WindowManager>.Instance.Back(true, NavigationActionPriority.ExecuteIfReady);
                    }
                }
            }
            // The base handler runs for every window and context.
            base.WindowAnimationEnded(window, guiAnimationContext);
        }

        /// <summary>
        /// Single-item and bundle buttons both end here with the same arguments.
        /// </summary>
        private void HandleOnStoreItemButtonPushed(string paymentId, bool isFree)
        {
            Singleton<DordaTo>.Instance.paymentsManager.PurchaseStoreProduct(paymentId, isFree);
        }
        /// <summary>
        /// The payment id is not used; the whole store is rebuilt so prices and offers reflect the
        /// purchase.
        /// </summary>
        private void HandleOnAppStoreProductPurchased(string paymentId)
        {
            ReloadStore();
        }
        private void ReloadStore()
        {
            List<AppStorePopUpItemInfo> itemsInfo;
            itemsInfo = Singleton<DordaTo>.Instance.paymentsManager.GetMainAppStorePopUpInfoData();
            // With no data or no configurator the current rows stay as they are.
            if (itemsInfo == null)
            {
                return;
            }
            if (windowConfigurator == null)
            {
                return;
            }
            windowConfigurator.GenerateStoreItems(itemsInfo);
        }
    }
}
