/*
 * Completes a soft coin purchase. It reads the amount from the info that the current popup's
 * BuySoftCoinViewConfigurator stored, asks the payments manager to buy it, and refreshes the map
 * UI of the window beneath the popup.
 */
namespace ObnoNex.UI.Windows
{
    using ElmeNex.Core.Utils;
    using PopUps;
    using UnityEngine;
    using ObnoNex.AppManager;

    public class BuySoftCoinWindowLogic : StarWarsWindowLogic
    {
        public void PurchaseSoftCoins ()
        {
            BuySoftCoinViewConfigurator popupConfigurator = WindowManager.Instance.CurrentPopup.WindowViewConfigurator as BuySoftCoinViewConfigurator;
            // Nothing happens if the popup is not a buy-soft-coin one or holds no info yet.
            if(popupConfigurator == null){
                return;
            }

            BuySoftCoinPopupInfo popupInfo = popupConfigurator.CurrentPopUpInfo;
            if(popupInfo == null){
                return;
            }

            DordaTo.Instance.paymentsManager.PurchaseSoftCoin(popupInfo.softCoinAmount);
            
            if (WindowManager.IsInstanceValid)
            {
                // Expects the current window's configurator to be a MapMainViewConfigurator so
                // that UpdateUI can refresh it.
                MapMainViewConfigurator mapConfigurator = WindowManager.Instance.CurrentWindow.WindowViewConfigurator as MapMainViewConfigurator;
                mapConfigurator.UpdateUI();
            }
        }
    }
}
