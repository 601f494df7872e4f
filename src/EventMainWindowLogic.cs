/*
 * Button handlers for the event main window. Back leaves the event, shop opens the main store,
 * lives opens the "MoreLives" virtual store, and shards opens the memory-locked popup. Returning
 * to the foreground refreshes the top-panel counters through the view configuration.
 */
using ElmeNex.Core.Utils;
using ObnoNex.AppManager;
using ObnoNex.UI.Windows;

public class EventMainWindowLogic : StarWarsWindowLogic
{
    public void BackButton()
    {
        DordaTo.Instance.eventsController.ExitEvent();
    }

    public void ShopButton()
    {
        // The CheckingInternet input lock is added before the store opens and is not removed in
        // this class.
        InputManager.Instance.AddLockContext(InputManagerLockContext.CheckingInternet);
        DordaTo.Instance.paymentsManager.ShowMainStorePopUp();
    }

    public void MoreLivesButton()
    {
        DordaTo.Instance.paymentsManager.ShowVirtualStore("MoreLives");
    }

    public void MemoryShardsButton()
    {
        // An empty parameter list, not null, is passed, so the popup's configuration always has a
        // list.
        WindowManager.Instance.NavigateTo(WindowId.MemoryLockedPopup, new WindowViewConfiguration(new System.Collections.Generic.List<object>()), NavigationActionPriority.ExecuteWhenReady);
    }

    protected override void WindowOnForeground(Window window)
    {
        (window.WindowViewConfigurator as EventMainViewConfiguration).UpdateUI();
    }
}
