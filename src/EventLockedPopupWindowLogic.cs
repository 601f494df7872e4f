using ElmeNex.Core.Utils;
using ObnoNex.AppManager;
using ObnoNex.UI.Windows;

/// <summary>
/// Event pass purchase with soft or hard currency, priced at the current unbiased time.
/// </summary>
public class EventLockedPopupWindowLogic : StarWarsWindowLogic
{
    public void BuyPassByDiscs()
    {
        bool purchaseSucceded = DordaTo.Instance.paymentsManager.PurchaseEventPass(Core.Json.VirtualPaymentCurrencyType.SOFT_CURRENCY, DordaTo.Instance.eventsController.CurrentEventChapterName, UnbiasedTime.Instance.Now());

        //If the purchase succeded then we must close the popup and active the time remaining popup
        if (purchaseSucceded)
        {
            ClosePopup();
            WindowManager.Instance.NavigateTo(WindowId.EventTimeRemainingPopup, null, NavigationActionPriority.ExecuteWhenReady);
        }
    }

    public void BuyPassByGems()
    {
        bool purchaseSucceded = DordaTo.Instance.paymentsManager.PurchaseEventPass(Core.Json.VirtualPaymentCurrencyType.HARD_CURRENCY, DordaTo.Instance.eventsController.CurrentEventChapterName, UnbiasedTime.Instance.Now());

        //If the purchase succeded then we must close the popup and active the time remaining popup
        if (purchaseSucceded)
        {
            ClosePopup();
            WindowManager.Instance.NavigateTo(WindowId.EventTimeRemainingPopup, null, NavigationActionPriority.ExecuteWhenReady);
        }
    }

    /// <summary>
    /// Closes the locked popup by its id.
    /// </summary>
    public void ClosePopup()
    {
        WindowManager.Instance.ClosePopup(WindowId.EventLockedPopup, NavigationActionPriority.ExecuteWhenReady);
    }
}
