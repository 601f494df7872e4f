/*
 * Links the buttons in the try-again popup content to the active try-again window logic, which is
 * found once in Awake. Both buttons close the popup.
 */
using ElmeNex.Core.Utils;
using UnityEngine;

public class EventTryAgainFacade : MonoBehaviour
{
    private EventTryAgainPopupWindowLogic windowLogic;

    private void Awake()
    {
        windowLogic = Singleton<WindowManager>.Instance.GetActiveWindow(WindowId.EventTryAgainPopup).GetWindowComponent<EventTryAgainPopupWindowLogic>();
    }

    public void ClosePopup()
    {
        windowLogic.ClosePopup();
    }
    
    public void PlayButton()
    {
        windowLogic.ClosePopup();
    }
}
