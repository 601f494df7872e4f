/*
 * Fills the locked-event popup with the current event chapter's pass prices in keys (shown in the
 * disc label) and gems, plus the coming-soon image.
 */
using DebugTools;
using Core.Json.Levels;
using ElmeNex.Core.Utils;
using ObnoNex.AppManager;
using TMPro;
using UnityEngine;


public class EventLockedPopupWindowViewConfigurator : WindowViewConfigurator
{
    [SerializeField]
    private UnityEngine.UI.Image popupImage;
    [SerializeField]
    private UnityEngine.UI.Text discQuantity;
    [SerializeField]
    private UnityEngine.UI.Text gemsQuantity;

    /// <summary>
    /// This placeholder instance is replaced by the controller's current chapter every time
    /// StaticConfigure runs.
    /// </summary>
    EventChapter eventChapter = new EventChapter();

    protected internal override void StaticConfigure()
    {
        eventChapter = DordaTo.Instance.eventsController.CurrentEventChapter;

        discQuantity.text = eventChapter.passKeysCost.ToString();
        gemsQuantity.text = eventChapter.passGemsCost.ToString();

        popupImage.sprite = DordaTo.Instance.eventsController.comingSoonImage;
    }
}
