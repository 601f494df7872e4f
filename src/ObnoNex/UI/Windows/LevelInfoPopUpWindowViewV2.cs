/*
 * Populates the level-info popup from the level selected on the shared BlackBoard and starts that
 * level. Configure copies chapter, level number, start offset and difficulty from the BlackBoard.
 * It picks the normal or the mission panel depending on whether the level has active collect-tile
 * missions, then fills that panel with the level data and a difficulty derived from the saved
 * stars. The chosen panel is kept so Refresh can reach it. PlayLevel checks saved progression
 * before LoadLevel, which saves the map when needed and, inside a lives check, starts the load,
 * closes the popup and raises OnPlayLevel.
 */
using System;
using System.Collections.Generic;
using Core.Json.Levels;
using Core.Json.MissionsV2.CustomMissions;
using DG.Tweening;
using ElmeNex.Core.Utils;
using ObnoNex.Menu.Loading;
using SaveGame.Slots;
using ObnoNex.AppManager;
using ObnoNex.blackBoard;
using ObnoNex.DroidBay;
using ObnoNex.Maps;
using ObnoNex.Utils;
using UnityEngine;
using UnityEngine.SceneManagement;
using static ObnoNex.blackBoard.BlackBoard;

namespace ObnoNex.UI.Windows
{
    /// <summary>
    /// Pairs an id with a panel; panels are looked up by matching this id against NORMAL_PANEL_ID
    /// or MISSION_PANEL_ID.
    /// </summary>
    [Serializable]
    public class LevelInfoPanelReferencesV2
    {
        public string id;
        public LevelInfoPanel panel;
    }

    public class LevelInfoPopUpWindowViewV2 : PopupWindowView
    {
        public const string NORMAL_PANEL_ID = "NORMAL_LEVEL_INFO";
        public const string MISSION_PANEL_ID = "MISSION_LEVEL_INFO"; 
        
        /// <summary>
        /// Raised with levelNumber after the scene load has been requested and the popup navigated
        /// back.
        /// </summary>
        public static event Action<int> OnPlayLevel;

        [Header("References")] 
        public LevelInfoPanelReferencesV2[] levelInfoPanels;
        public GameObject hardRibborn;
        
        [Header("Level Info")] 
        public string chapterName;
        public string progressionKey;
        public int levelNumber;
        /// <summary>
        /// Offset used only for the displayed title, not for progression lookups.
        /// </summary>
        private int levelNumberToStart;
        /// <summary>
        /// ShowLevelinfo uses a local of the same name derived from saved stars, not this field.
        /// </summary>
        public int levelDifficulty;
        public string sceneToLoad = "3_Game";

        [Header("Animators")]  
        public Animator expertPulsationAnimator;
        
        /// <summary>
        /// Panel chosen by the last Configure; Refresh does nothing until it is set.
        /// </summary>
        private LevelInfoPanel appliedPanel;

        public void Configure()
        {
            chapterName = BlackBoard.Instance.chapterName;
            // The same fixed key is used for the slot lookup and for the play check in PlayLevel.
            progressionKey = "coreMemories";
            levelNumber = BlackBoard.Instance.LevelNumber;
            levelNumberToStart = BlackBoard.Instance.LevelNumberToStart;
            levelDifficulty = (int)BlackBoard.Instance.Difficulty;

            appliedPanel = ConfigurePanel();
            
            this.ShowLevelinfo(appliedPanel);
        }

        public void Refresh()
        {
            if (appliedPanel != null)
            {
                appliedPanel.Refresh();
            }
        }
        
        /// <summary>
        /// Depending on the missions the player has for the level we need to show one panel or another
        /// This panel has references to both
        /// </summary>
        /// <returns></returns>
        private LevelInfoPanel ConfigurePanel()
        {
            LevelInfoPanel panel;
            var normalPanelReferences = GetLevelInfoPanelReferences(NORMAL_PANEL_ID);
            var missionPanelReferences = GetLevelInfoPanelReferences(MISSION_PANEL_ID);
            
            List<MissionCollectTiles> collectMissions = Singleton<DordaTo>.Instance.missionsManager
                .GetActiveCollectTileMissionsForLevel(chapterName, levelNumber, true);

            // A null or empty mission list counts as none, so the normal panel is used.
            bool hasTileMissions = collectMissions != null && collectMissions.Count > 0;
            
            if (hasTileMissions)
            {
                if (normalPanelReferences != null && normalPanelReferences.panel != null)
                {
                    normalPanelReferences.panel.gameObject.SetActive(false);
                }    
                
                if (missionPanelReferences != null && missionPanelReferences.panel != null)
                {
                    missionPanelReferences.panel.gameObject.SetActive(true);
                }    
                
                panel = missionPanelReferences.panel;
            }
            else
            {
                if (normalPanelReferences != null && normalPanelReferences.panel != null)
                {
                    normalPanelReferences.panel.gameObject.SetActive(true);
                }    
                
                if (missionPanelReferences != null && missionPanelReferences.panel != null)
                {
                    missionPanelReferences.panel.gameObject.SetActive(false);
                }   
                
                panel = normalPanelReferences.panel;
            }

            return panel;
        }

        private LevelInfoPanelReferencesV2 GetLevelInfoPanelReferences(string panelId)
        {
            // A null or empty id, or no panel array, returns null. Null entries and entries
            // without an id are skipped, and the first matching id wins, so later duplicates are
            // ignored.
            if (String.IsNullOrEmpty(panelId) || levelInfoPanels == null)
            {
                return null;
            }
            
            for (int i = 0; i < this.levelInfoPanels.Length; i++)
            {
                LevelInfoPanelReferencesV2 tmp = this.levelInfoPanels[i];

                if (tmp == null || String.IsNullOrEmpty(tmp.id))
                {
                    continue;
                }
                else if (tmp.id == panelId)
                {
                    return tmp;
                }
            }

            return null;
        }
        
        private void ShowLevelinfo(LevelInfoPanel levelInfoPanel)
        {
            var levelInfo = BlackBoard.Instance.Level as Core.Json.Levels.PlanetLevel;
            // The slot is requested at levelNumber - 1, so levelNumber 3 reads slot 2; a null slot
            // leads to Normal difficulty below.
            AbstractLevelSlot slot = Singleton<DordaTo>.Instance.memoryCard.GetProgression.GetLevelInfo(chapterName, progressionKey, levelNumber - 1);

            DifficultEnum levelDifficulty = this.GetLevelCurrentDifficulty(slot);

            levelInfoPanel.Configure(levelInfo, levelDifficulty, levelNumber,levelNumberToStart);
            this.ConfigureHardRibbon();
        }

        private void ConfigureHardRibbon()
        {
            var level = BlackBoard.Instance.Level;
            
            // The ribbon shows when the level's difficulty reaches the shared hard threshold and
            // hides otherwise, including when no level is set; an unassigned ribbon is skipped.
            if (level != null && level.difficulty >= DordaTo.HARD_DIFFICULTY)
            {
                if (this.hardRibborn != null)
                {
                    this.hardRibborn.SetActive(true);
                }
            }
            else
            {
                if (this.hardRibborn != null)
                {
                    this.hardRibborn.SetActive(false);
                }
            }
        }

        private DifficultEnum GetLevelCurrentDifficulty(AbstractLevelSlot levelInfo)
        {
            DifficultEnum difficult = DifficultEnum.Normal;
            
            if (levelInfo == null)
            {
                return difficult;
            }

           
            // Stars map one step ahead to a difficulty: 0 stars gives Normal, 1 Expert, 2 Master
            // and 3 Min, while any other count keeps Normal. A slot with 1 star therefore opens
            // the panel with Expert as the current difficulty.
            switch (levelInfo.stars)
            {
                case 0:
                    difficult = DifficultEnum.Normal;
                    break;
                case 1:
                    difficult = DifficultEnum.Expert;
                    break;
                case 2:
                    difficult = DifficultEnum.Master;
                    break;
                case 3:
                    difficult = DifficultEnum.Min;
                    break;
                default:
                    break;
            }

            return difficult;
        }

        private void LoadLevel()
        {
            // A load already in progress blocks another one; the flag is set below from
            // LoadScene's return value.
            if (BlackBoard.isLoadingLevel)
            {
                return;
            }

            // When no valid DroidBayFSM instance exists, the active scene's name is stored as the
            // current map and the game is saved before loading.
            if (!Singleton<DroidBayFSM>.IsInstanceValid)
            {
                Singleton<DordaTo>.Instance.memoryCard.user.SetCurrentMap(SceneManager.GetActiveScene().name);
                Singleton<DordaTo>.Instance.SaveGame(false, null);
            }

            // The load, navigating back and raising OnPlayLevel all happen only when
            // ExecuteIfHasLives invokes this callback.
            Singleton<StarWarsUtils>.Instance.ExecuteIfHasLives(() =>
            {
                BlackBoard.isLoadingLevel = LoadingScreen.Instance.LoadScene(sceneToLoad, ScreenOrientation.Portrait, -1, true, true);

                Singleton<WindowManager>.Instance.Back(true, NavigationActionPriority.ExecuteIfReady);

                OnPlayLevel?.Invoke(this.levelNumber);
            });
        }

        private Sprite LoadSpriteFromPortraitAtlas(string spriteName)
        {
            return Singleton<MapController>.Instance.portraitAtlas.GetPortraitSpriteFromAtlas(spriteName);
        }

        #region ButtonEvents
        
        /// <summary>
        /// Besides navigating back, this resets the BlackBoard's farthest-level flag and clears the
        /// loaded-asset dictionary of the GalsaTec singleton.
        /// </summary>
        public void BackButton()
        {
            BlackBoard.Instance.isFarthestLevel = false;
            Singleton<WindowManager>.Instance.Back(false, NavigationActionPriority.ExecuteIfReady);
            Singleton<GalsaTec>.Instance.ClearDictionaryOfLoadedAssets();
        }

        public void PlayLevel()
        {
            if (Singleton<DordaTo>.Instance.memoryCard.GetProgression.ExistProgression(chapterName, progressionKey))
            {
                // Playing is allowed when levelNumber minus one is at most one more than the
                // farthest finished value: with FarthestLevelFinished 4, level 6 passes (5 ≤ 5)
                // and level 7 does not. With no saved progression for the chapter, nothing
                // happens.
                if (levelNumber - 1 <= 1 + Singleton<DordaTo>.Instance.memoryCard.GetProgression.FarthestLevelFinished(chapterName, progressionKey))
                {
                    LoadLevel();
                }
            }
        }
        #endregion
    }
}
