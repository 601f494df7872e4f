/*
 * A promotion action whose Activate closes the popup given by windowID only once, because
 * wasPressed makes later presses do nothing; InitComponent ignores the promotion data.
 */
using UnityEngine;
using UnityEngine.UI;
using ObnoNex.AppManager;
using ElmeNex.Core.Utils;
using ObnoNex.Utils;

public class ExitPopupAction : AbstractPromotionAction {

    public WindowId windowID;
	bool wasPressed;

	public override void InitComponent(InterstitialPopupConfigurator.InfoPromotionData _promotion) {}
	
    public void Activate()
    {
		if(!wasPressed)
		{
	        Singleton<WindowManager>.Instance.ClosePopup(windowID, NavigationActionPriority.ExecuteWhenReady);
	        wasPressed = true;
		}
    }
}
