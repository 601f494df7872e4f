/*
 * Closes the time-remaining popup by its window id, queued until the window manager is ready.
 */
using ElmeNex.Core.Utils;
using ObnoNex.AppManager;
using ObnoNex.UI.Windows;

public class EventTimeRemainingPopupWindowLogic : StarWarsWindowLogic
{
    public void ClosePopup()
    {
        WindowManager.Instance.ClosePopup(WindowId.EventTimeRemainingPopup, NavigationActionPriority.ExecuteWhenReady);
    }
}
