/*
 * Closes the keep-playing popup by its fixed window id, queued for when the window manager is
 * ready.
 */
using ElmeNex.Core.Utils;
using ObnoNex.AppManager;
using ObnoNex.UI.Windows;


public class EventKeepPlayingPopupWindowLogic : StarWarsWindowLogic
{
    public void ClosePopup()
    {
        WindowManager.Instance.ClosePopup(WindowId.EventKeepPlayingPopup, NavigationActionPriority.ExecuteWhenReady);
    }
}
