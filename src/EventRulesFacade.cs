/*
 * Links the buttons in the rules popup content to the active rules window logic, which is found
 * once in Awake. Both buttons close the popup.
 */
using ElmeNex.Core.Utils;
using UnityEngine;

public class EventRulesFacade : MonoBehaviour
{
    private EventRulesPopupWindowLogic windowLogic;

    private void Awake()
    {
        windowLogic = Singleton<WindowManager>.Instance.GetActiveWindow(WindowId.EventRulesPopup).GetWindowComponent<EventRulesPopupWindowLogic>();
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
