/*
 * Window logic for the more-lives popup. Escape closes it only when lives are full. Refill buys
 * the virtual product held by the current popup's configurator. The pre-show, foreground and shown
 * hooks each call the base first, then refresh the configurator's UI so the panel matches current
 * lives however the popup appears.
 */
using UnityEngine;
using UnityEngine.UI;
using DebugTools;
using ElmeNex.Core.Utils;
using ObnoNex.AppManager;
using ObnoNex.HealthSystem;

namespace ObnoNex.UI.Windows
{
    public class MoreLivesWindowLogic : StarWarsWindowLogic
    {
        private void Update()
        {
            // Escape, which is also Unity's Android back key, is ignored while lives are below
            // max.
            if(Input.GetKeyDown(KeyCode.Escape))
            {
                if(DordaTo.Instance.healthController.IsLifeAtMax())
                {
                    ExitButton();
                }
            }
        }

        public void RefillButton()
        {
            // With full lives no purchase is attempted, only a log.
            if (DordaTo.Instance.healthController.IsLifeAtMax())
            {
                Debug.Log("Life is already at max");
                return;
            }

            if (Singleton<WindowManager>.Instance.CurrentPopup.WindowViewConfigurator == null)
            {
                Debug.LogError("WindowViewConfigurator is null");
                return;
            }

            // The product id comes from the configurator currently shown; false is passed as the
            // second purchase argument.
            VirtualStorePopUpItemInfo info = (Singleton<WindowManager>.Instance.CurrentPopup.WindowViewConfigurator as MoreLivesWindowConfigurator).CurrentVirtualStoreInfo;
            DordaTo.Instance.paymentsManager.PurchaseVirtualProduct(info.virtualPaymentId, false);
        }

        protected override void WindowPreShow(Window window, bool forward)
        {
            // The base hook runs first and the panel refresh follows, the same order as in the
            // foreground and shown hooks.
            base.WindowPreShow(window, forward);
            (Singleton<WindowManager>.Instance.CurrentPopup.WindowViewConfigurator as MoreLivesWindowConfigurator).UpdateUI();
        }

        protected override void WindowOnForeground(Window window)
        {
            base.WindowOnForeground(window);
            (Singleton<WindowManager>.Instance.CurrentPopup.WindowViewConfigurator as MoreLivesWindowConfigurator).UpdateUI();
        }

        protected override void WindowShown(Window window)
        {
            base.WindowShown(window);
            (Singleton<WindowManager>.Instance.CurrentPopup.WindowViewConfigurator as MoreLivesWindowConfigurator).UpdateUI();
        }
    }
}
