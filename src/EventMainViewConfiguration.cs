/*
 * Refreshes the event screen's top panel: the lives, gems, memory-shard and album counters. It
 * does this during static configuration and whenever the window logic calls UpdateUI on
 * foreground. It also switches the panel buttons' interactability as a group.
 */
using ElmeNex.Core.Utils;
using ObnoNex.AppManager;
using ObnoNex.UI.Windows;
using Core.Json.Levels;
using DebugTools;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using ObnoNex.Utils;


public class EventMainViewConfiguration : WindowViewConfigurator
{
    [SerializeField]
    private LivesUIController livesUiController;
    [SerializeField]
    private GemsUIController gemsUiController;
    [SerializeField]
    private MemoryShardUIController memoryShardUiController;
    [SerializeField]
    private AlbumUIController albumUiController;

    protected internal override void StaticConfigure()
    {
        UpdateUI();
    }

    public void UpdateUI()
    {
        livesUiController.UpdateLivesCounter();
        gemsUiController.UpdateGemsCounter();
        memoryShardUiController.UpdateMemoryShardText();
        albumUiController.UpdateNotification();
    }

    /// <summary>
    /// Only the lives, shard and gems buttons are toggled; the album controller keeps its state.
    /// </summary>
    public void InteractableTopPanelButtons(bool interactable)
    {
        livesUiController.SetButtonInteractable(interactable);
        memoryShardUiController.SetButtonInteractable(interactable);
        gemsUiController.SetButtonInteractable(interactable);
    }
}
