/*
 * Window logic for the interstitial popup: ClosePopup closes it when the window manager is ready,
 * and OkButton has an empty body.
 */
using ObnoNex.UI.Windows;
using UnityEngine;

public class InterstitialPopupWindowLogic : StarWarsWindowLogic
{
    public void ClosePopup()
    {
        ElmeNex.Core.Utils.Singleton<WindowManager>.Instance.ClosePopup(WindowId.InterstitialPopup, NavigationActionPriority.ExecuteWhenReady);
    }

    public void OkButton()
    {
    }
}
