using UnityEngine;

/// <summary>
/// Gives prefab buttons a way to reach the configurator of the active interstitial popup. Each call
/// throws if that popup is not open.
/// </summary>
public class InterstitialPopupLogicWrapper : MonoBehaviour
{
    public void ClosePopupMap()
    {
        var geh = ElmeNex.Core.Utils.Singleton<WindowManager>.Instance.GetActiveWindow(WindowId.InterstitialPopup).GetWindowComponent<InterstitialPopupConfigurator>();
        geh.ClosePopupMap();
    }

    public void NextInterstitial()
    {
        var window = ElmeNex.Core.Utils.Singleton<WindowManager>.Instance.GetActiveWindow(WindowId.InterstitialPopup);
        var geh = window.GetWindowComponent<InterstitialPopupConfigurator>();
        geh.NextInterstitial();
    }
    public void GoToShop()
    {
        var geh = ElmeNex.Core.Utils.Singleton<WindowManager>.Instance.GetActiveWindow(WindowId.InterstitialPopup).GetWindowComponent<InterstitialPopupConfigurator>();
        geh.GoToShop();
    }
}
