/*
 * Forwards button calls to the InterstitialPopupConfigurator of the active interstitial popup
 * window. The window is looked up again on every call, so no reference is held between calls. Each
 * method expects that window to be active and to carry that component.
 */
using UnityEngine;

public class InterstitialPopupLogicWrapper : MonoBehaviour
{
    public void ClosePopupMap()
    {
        var configurator = ElmeNex.Core.Utils.Singleton<WindowManager>.Instance.GetActiveWindow(WindowId.InterstitialPopup).GetWindowComponent<InterstitialPopupConfigurator>();
        configurator.ClosePopupMap();
    }

    public void NextInterstitial()
    {
        var window = ElmeNex.Core.Utils.Singleton<WindowManager>.Instance.GetActiveWindow(WindowId.InterstitialPopup);
        var configurator = window.GetWindowComponent<InterstitialPopupConfigurator>();
        configurator.NextInterstitial();
    }
    public void GoToShop()
    {
        var configurator = ElmeNex.Core.Utils.Singleton<WindowManager>.Instance.GetActiveWindow(WindowId.InterstitialPopup).GetWindowComponent<InterstitialPopupConfigurator>();
        configurator.GoToShop();
    }
}
