/*
 * Sets up the event level-info popup. DynamicConfigure forwards three window parameters to
 * Configure, which reads its values from the user save and BlackBoard instead of using them.
 * ConfigurePanel then chooses the normal or mission panel, and ShowLevelinfo fills that panel's
 * level label and goals and draws the checkpoint-segment progression nodes. The node for the next
 * level is stored so the window logic can animate it once the popup is shown. PlayLevel checks
 * progression, and LoadLevel then checks the event pass and lives and reloads sounds before the
 * game scene loads.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;
using UnityEngine.Assertions;
using DG.Tweening;
using Core.Json.Levels;
using ElmeNex.Core.Utils;
using ObnoNex.AppManager;
using ObnoNex.blackBoard;
using ObnoNex.DroidBay;
using ObnoNex.Menu.Loading;
using ObnoNex.Maps;
using ObnoNex.UI.Planet;
using ObnoNex.UI.Windows;
using ObnoNex.Utils;

public class EventLevelInfoPopupWindowConfigurator : WindowViewConfigurator
{
    /// <summary>
    /// Raised with levelNumber only after the scene load has been started, inside the lives-check
    /// and sound-reload callbacks.
    /// </summary>
    public static event System.Action<int> OnPlayLevel;

    /// <summary>
    /// Panel ids are compared with LevelInfoPanelReferences.id by GetLevelInfoPanelReferences.
    /// </summary>
    public const string NORMAL_PANEL_ID = "NORMAL_LEVEL_INFO";
    public const string MISSION_PANEL_ID = "MISSION_LEVEL_INFO";

    /// <summary>
    /// Scene loaded by LoadLevel, always in portrait orientation.
    /// </summary>
    public string sceneToLoad = "3_Game";

    [Header("References")]
    public LevelInfoPanelReferences[] levelInfoPanels;
    

    public GameObject nodesParent;

    [Header("Level Info")]
    public string chapterName;
    public string progressionKey;
    public int levelNumber;
    /// <summary>
    /// Offset added to levelNumber only for the displayed label; progression lookups use
    /// levelNumber alone.
    /// </summary>
    private int levelNumberToStart;
    
    public int levelDifficulty;

    /// <summary>
    /// Set by ConfigurePanel; stays null when no entry matches the chosen id, and then
    /// ShowLevelinfo and BackButton return without doing anything.
    /// </summary>
    private LevelInfoPanelReferences appliedLevelInfoPanel;
    private bool hasMission;

    private List<Core.Json.MissionsV2.CustomMissions.MissionCollectTiles> missionsDatas;

    /// <summary>
    /// Node of the next level to play, recorded by ShowProgression and animated later by
    /// SetNodeAnimation.
    /// </summary>
    private EventNodeUIController nodeToAnimate;

    protected override void DynamicConfigure(WindowViewConfiguration configuration)
    {
        // The configuration must carry at least three parameters because all three are indexed,
        // even though Configure does not use their values.
        Configure(configuration.parameters[0], configuration.parameters[1], configuration.parameters[2]);
    }

    /// <summary>
    /// Moves the rect 25 units left of where it is now while keeping y and z, so repeated calls add
    /// up.
    /// </summary>
    protected void CenterRectWithOffset(RectTransform rect)
    {
        var nuevo = new Vector3(-25f,0,0);
        rect.anchoredPosition3D = new Vector3(rect.anchoredPosition3D.x, rect.anchoredPosition3D.y, rect.anchoredPosition3D.z) + nuevo;
    }
   
    protected void ShowGoals()
    {
        if (appliedLevelInfoPanel != null && appliedLevelInfoPanel.goalsWrapper != null)
        {
            appliedLevelInfoPanel.goalsWrapper.ShowGoals(0);
        }
    }
    

    public void Configure(object _key, object _levelIndex, object _levelDif)
    {
        // Every value comes from the save data and BlackBoard, so BlackBoard must already describe
        // the selected level when the popup is configured.
        chapterName = Singleton<DordaTo>.Instance.memoryCard.user.GetCurrentMap();
        progressionKey = "coreMemories";
        levelNumber = BlackBoard.Instance.LevelNumber;
        levelNumberToStart = BlackBoard.Instance.LevelNumberToStart;
        levelDifficulty = (int)BlackBoard.Instance.Difficulty;

        // The panel has to be chosen first, because ShowLevelinfo writes into
        // appliedLevelInfoPanel and returns early when it is null.
        ConfigurePanel();

        ShowLevelinfo();


    }


    private void ConfigurePanel()
    {
        LevelInfoPanelReferences normalPanel = GetLevelInfoPanelReferences(NORMAL_PANEL_ID);
        LevelInfoPanelReferences missionPanel = GetLevelInfoPanelReferences(MISSION_PANEL_ID);

        if (hasMission)
        {
            if (normalPanel != null && normalPanel.panelGO != null) normalPanel.panelGO.SetActive(false);
            if (missionPanel != null && missionPanel.panelGO != null) missionPanel.panelGO.SetActive(true);
            appliedLevelInfoPanel = missionPanel;
        }
        else
        {
            if (normalPanel != null && normalPanel.panelGO != null) normalPanel.panelGO.SetActive(true);
            if (missionPanel != null && missionPanel.panelGO != null) missionPanel.panelGO.SetActive(false);
            appliedLevelInfoPanel = normalPanel;
        }
    }

    /// <summary>
    /// Linear search that returns the first entry whose id equals panelId and skips null entries
    /// and entries with empty ids; it returns null when nothing matches.
    /// </summary>
    private LevelInfoPanelReferences GetLevelInfoPanelReferences(string panelId)
    {
        if (string.IsNullOrEmpty(panelId))
            return null;

        if (levelInfoPanels == null)
            return null;

        LevelInfoPanelReferences prefab;

        for (int i = 0; i < levelInfoPanels.Length; i++)
        {
            prefab = levelInfoPanels[i];

            if (prefab == null)
                continue;

            if (string.IsNullOrEmpty(prefab.id))
                continue;

            if (prefab.id == panelId)
                return prefab;
        }

        return null;
    }
    
    private void ShowLevelinfo()
    {
        if (appliedLevelInfoPanel == null)
            return;

        // Only the label suited to the current script is filled and the other is hidden. Example:
        // levelNumber 3 with levelNumberToStart 10 puts "13" into the localized "level" pattern.
        if (Singleton<DordaTo>.Instance.localization.IsRomanic)
        {
            appliedLevelInfoPanel.levelLabel.text = string.Format(Singleton<DordaTo>.Instance.localization.Get("level"), (levelNumber + levelNumberToStart).ToString());
            appliedLevelInfoPanel.levelLabelNonRomanic.gameObject.SetActive(false);
        }
        else
        {
            appliedLevelInfoPanel.levelLabelNonRomanic.text = string.Format(Singleton<DordaTo>.Instance.localization.Get("level"), (levelNumber + levelNumberToStart).ToString());
            appliedLevelInfoPanel.levelLabel.gameObject.SetActive(false);
        }

        Core.Json.Levels.AbstractLevel level = BlackBoard.Instance.Level;
        
        // The progression slot is zero-based, so level 1 is read at index 0.
        SaveGame.Slots.AbstractLevelSlot levelInfo = Singleton<DordaTo>.Instance.memoryCard.GetProgression.GetLevelInfo(this.chapterName, this.progressionKey, this.levelNumber - 1);
        int stars = 0;
        if (levelInfo != null) stars = levelInfo.stars;

        ShowGoals();
        ShowProgression();
    }

    private void ShowProgression()
    {
        string chapterName = Singleton<DordaTo>.Instance.eventsController.CurrentEventChapterName;
         // Next level to play in the event chapter, compared below with the zero-based loop index.
         int numberOfTargetLevel = Singleton<DordaTo>.Instance.memoryCard.GetProgression.GetNextLevelFromChapter(Singleton<DordaTo>.Instance.eventsController.CurrentEventChapterName);
        List<int> currentCheckpointSegment = new List<int>();
        Core.Json.Levels.EventChapter abstractChapter = Core.Json.Levels.LevelDataController.GetAbstractChapter(chapterName) as Core.Json.Levels.EventChapter;

        if(abstractChapter != null)
        {
            // The segment holds the first and last level index of the current checkpoint range,
            // and the loop includes both ends.
            currentCheckpointSegment = abstractChapter.GetCurrentCheckpointSegment(chapterName, numberOfTargetLevel);
        }

        // Example: segment [5, 9] with target 7 draws Node 6 to Node 10; indexes 5 and 6 are Done,
        // 7 is Unlocked and marked for animation, and 8 and 9 are Locked.
        for (int i = currentCheckpointSegment[0]; i < currentCheckpointSegment[1] + 1; i++)
        {
            GameObject node = Singleton<StarWarsUtils>.Instance.InstantiateAndSetAsChild(Singleton<DordaTo>.Instance.eventsController.nodeUI, this.nodesParent.transform, "Node " + (i + 1));

            EventNodeUIController nodeController = node.GetComponent<EventNodeUIController>();

            EventNodeState nodeState = EventNodeState.Locked;

            bool animate = false;

            if (i < numberOfTargetLevel)
            {
                nodeState = EventNodeState.Done;
            }
            if (i == numberOfTargetLevel)
            {
                this.nodeToAnimate = nodeController;

                nodeState = EventNodeState.Unlocked;

                animate = true;
            }
            if (i > numberOfTargetLevel)
            {
                nodeState = EventNodeState.Locked;
            }

            // Unity's null check skips state setup when the node prefab has no
            // EventNodeUIController.
            if(nodeController)
            {
                nodeController.SetState(i + 1, nodeState, animate);
            }
        }
    }
    /// <summary>
    /// Called by EventLevelInfoPopupWindowLogic after the window is shown, so the unlock animation
    /// plays while it is visible.
    /// </summary>
    public void SetNodeAnimation()
    {
        if (this.nodeToAnimate != null)
        {
            this.nodeToAnimate.AnimateNode(EventNodeState.Unlocked);
        }
    }

    private void LoadLevel()
    {
        // BlackBoard.isLoadingLevel stores the result of LoadScene, so further taps are ignored
        // while a load is in progress.
        if (BlackBoard.isLoadingLevel) return;

        // The pass is a purchase: without a valid one the level doesn't start and the locked popup
        // offers it again.
        Core.Json.Levels.EventChapter eventChapter = Singleton<DordaTo>.Instance.eventsController.CurrentEventChapter;
        if (eventChapter.eventPass && !eventChapter.IsPassValid(Singleton<DordaTo>.Instance.eventsController.CurrentEventChapterName, UnbiasedTime.Instance.Now()))
        {
            Singleton<WindowManager>.Instance.NavigateTo(WindowId.EventLockedPopup, null, NavigationActionPriority.ExecuteWhenReady);
            return;
        }

        // The game is saved here only when no valid DroidBayFSM instance exists.
        if (!DroidBayFSM.IsInstanceValid)
        {
            Singleton<DordaTo>.Instance.SaveGame();
        }

        // Steps run in order: check lives, reload the game sound assets, start the scene load,
        // then close this popup and raise OnPlayLevel.
        Singleton<StarWarsUtils>.Instance.ExecuteIfHasLives(() => {
            Singleton<DordaTo>.Instance.eventsController.ReloadSoundAssets(MasterSoundManager.SoundLocationType.GAME, () => {
                BlackBoard.isLoadingLevel = LoadingScreen.Instance.LoadScene(this.sceneToLoad, ScreenOrientation.Portrait, -1, true, true);
                Singleton<WindowManager>.Instance.Back(true, NavigationActionPriority.ExecuteIfReady);

                if (OnPlayLevel != null)
                {
                    OnPlayLevel.Invoke(this.levelNumber);
                }
            });
        });
    }
    private Sprite LoadSpriteFromPortraitAtlas(string spriteName)
    {
        return ObnoNex.Maps.MapController.Instance.portraitAtlas.GetPortraitSpriteFromAtlas(spriteName);
    }

    /// <summary>
    /// Clears the farthest-level flag, navigates back and exits the first state of every reward
    /// container in the applied panel.
    /// </summary>
    public void BackButton()
    {
        if (appliedLevelInfoPanel == null)
            return;

        BlackBoard.Instance.isFarthestLevel = false;
        Singleton<WindowManager>.Instance.Back(false, NavigationActionPriority.ExecuteIfReady);

        foreach (LevelInfoRewardContainer rewardContainer in appliedLevelInfoPanel.rewardContainers)
        {
            if(rewardContainer != null && rewardContainer.states != null)
            {
                rewardContainer.states[0].Exit();
            }

        }

    }

    public void PlayLevel()
    {
        // Loads only if progression exists and the level is at most two past the farthest finished
        // level. Example: farthest finished 4 allows levelNumber up to 6, since 6 - 1 <= 1 + 4;
        // otherwise the tap does nothing.
        if (Singleton<DordaTo>.Instance.memoryCard.GetProgression.ExistProgression(chapterName, progressionKey) && levelNumber - 1 <= 1 + Singleton<DordaTo>.Instance.memoryCard.GetProgression.FarthestLevelFinished(chapterName, progressionKey))
        {
            LoadLevel();
        }
    }
}
