/*
 * Drives the buy-booster popup. BuyButton reads the item info held by the current popup's
 * configurator, cast as a VirtualPurchaseWindowConfigurator, and starts a virtual purchase for its
 * payment id. Game time is saved and stopped when the popup is about to show and resumed when it
 * is about to hide, so those two hooks must stay paired. When the popup comes back to the
 * foreground, the configurator redraws from its stored item.
 */
using UnityEngine;
using ObnoNex.AppManager;
using ObnoNex.Utils;
using ObnoNex.UI.PopUps;


namespace ObnoNex.UI.Windows
{
    public class BuyBoosterWindowLogic : StarWarsWindowLogic
    {
        public void BuyButton()
        {
            VirtualStorePopUpItemInfo currentStoreInfo = (WindowManager.Instance.CurrentPopup.WindowViewConfigurator as VirtualPurchaseWindowConfigurator).CurrentVirtualStoreInfo;
            DordaTo.Instance.paymentsManager.PurchaseVirtualProduct(currentStoreInfo.virtualPaymentId, false);
        }


        protected override void WindowPreShow(Window window, bool forward)
        {
            base.WindowPreShow(window, forward);
            StarWarsUtils.Instance.SaveAndStopTime();
        }

        protected override void WindowShown(Window window)
        {
            base.WindowShown(window);
        }

        protected override void WindowAnimationStarted(Window window, GUIAnimationContext guiAnimationContext)
        {
            base.WindowAnimationStarted(window, guiAnimationContext);
        }

        protected override void WindowPreHide(Window window, bool forward)
        {
            base.WindowPreHide(window, forward);
            StarWarsUtils.Instance.ResumeTime();
        }

        protected override void WindowOnForeground(Window window)
        {
            (WindowManager.Instance.CurrentPopup.WindowViewConfigurator as VirtualPurchaseWindowConfigurator).ConfigureUI(null);
            base.WindowOnForeground(window);
        }
    }
}
