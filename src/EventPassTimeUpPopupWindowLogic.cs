/*
 * Closes the pass-time-up popup by its window id, with the close queued until the window manager
 * is ready.
 */
using DebugTools;
using ElmeNex.Core.Utils;
using ObnoNex.AppManager;
using ObnoNex.UI.Windows;

public class EventPassTimeUpPopupWindowLogic : StarWarsWindowLogic
{
    public void ClosePopup()
    {
        WindowManager.Instance.ClosePopup(WindowId.EventPassTimeUpPopup, NavigationActionPriority.ExecuteWhenReady);
    }
}
