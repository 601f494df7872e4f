/*
 * During static configuration, instantiates the current event's character level-up content under
 * contentParent. If the event bundle supplies none, it logs an error and asks the window manager
 * to close this popup once navigation is ready.
 */
using UnityEngine;
using UnityEngine.UI;
using ObnoNex.AppManager;
using ObnoNex.Utils;
using ElmeNex.Core.Utils;

public class EventCharacterLevelUpPopupWindowConfigurator : WindowViewConfigurator
{
    public GameObject contentParent;

    protected internal override void StaticConfigure()
    {
        if (Singleton<DordaTo>.Instance.eventsController.characterLevelUpContent != null)
        {
            Singleton<StarWarsUtils>.Instance.InstantiateAndSetAsChild(Singleton<DordaTo>.Instance.eventsController.characterLevelUpContent, this.contentParent.transform);
        }
        else
        {
            Debug.LogError("There is no event character level up content in event bundle.");
            Singleton<WindowManager>.Instance.ClosePopup(this.Window.WindowId, NavigationActionPriority.ExecuteWhenReady);
        }
    }

}
