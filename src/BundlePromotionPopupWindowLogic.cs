/*
 * Window logic that closes its own popup by passing its window id to the shared window manager.
 */
using ObnoNex.AppManager;
using ObnoNex.UI.Windows;

public class BundlePromotionPopupWindowLogic : StarWarsWindowLogic
{
    public void ClosePopup()
    {
        WindowManager.Instance.ClosePopup(this.Window.WindowId, NavigationActionPriority.ExecuteWhenReady);
    }

    public void OkButton()
    {
    }
}
