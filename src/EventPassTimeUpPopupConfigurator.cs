/*
 * Shows the events controller's coming-soon sprite on the pass-time-up popup during static
 * configuration.
 */
using ElmeNex.Core.Utils;
using ObnoNex.AppManager;
using TMPro;
using UnityEngine;

public class EventPassTimeUpPopupConfigurator : WindowViewConfigurator
{
    public UnityEngine.UI.Image popupImage;

    protected internal override void StaticConfigure()
    {
        popupImage.sprite = DordaTo.Instance.eventsController.comingSoonImage;
    }
}
