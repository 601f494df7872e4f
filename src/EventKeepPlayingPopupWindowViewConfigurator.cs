/*
 * On static configuration, sets the keep-playing popup's image to the events controller's unlocked
 * sprite; nothing else is configured.
 */
using DebugTools;
using ElmeNex.Core.Utils;
using ObnoNex.AppManager;
using TMPro;
using UnityEngine;
using Core.Json.Levels;

public class EventKeepPlayingPopupWindowViewConfigurator : WindowViewConfigurator
{
    [SerializeField]
    private UnityEngine.UI.Image popupImage;

    protected internal override void StaticConfigure()
    {
        popupImage.sprite = DordaTo.Instance.eventsController.unlockedImage;
    }
}
