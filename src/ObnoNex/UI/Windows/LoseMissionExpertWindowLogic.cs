/*
 * Just before showing, fills a label and an icon with the tiles collected toward the first active
 * collect-tile mission of the current level, with the count shown as negative. OpenSoftLose goes
 * back and opens the soft-lose store. OpenLosePopup goes back, navigates to the lose popup with
 * the current level, and raises OnLoseGame.
 */
using System;
using System.Collections.Generic;
using Core.Json.MissionsV2.CustomMissions;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace ObnoNex.UI.Windows
{
    public class LoseMissionExpertWindowLogic : GamePanelWindowLogic
    {
        [Header("Missions References")]
        [SerializeField]
        protected TextMeshProUGUI missionTileAmountLabel;
        [SerializeField]
        protected Image missionTileIcon;


        public static event Action OnLoseGame;

        protected void Initialize()
        {
            ConfigureMission();
        }

        private void ConfigureMission()
        {
            string currentChapterId = ObnoNex.AppManager.DordaTo.Instance.memoryCard.user.GetCurrentMap();
            int currentLevel = ObnoNex.blackBoard.BlackBoard.Instance.LevelNumber;
            // Uses the chapter id of the current map and the level number from the blackboard.
            List<MissionCollectTiles> activeMissions = ObnoNex.AppManager.DordaTo.Instance.missionsManager.GetActiveCollectTileMissionsForLevel(currentChapterId, currentLevel, true);

            bool noActiveMissions = activeMissions == null || activeMissions.Count <= 0;

            if (noActiveMissions)
            {
                // Each guard below returns early and leaves the label and icon as they were, so
                // missing mission data simply skips the display.
                return;
            }

            // Only the first mission and its first tile type are shown.
            MissionCollectTiles currentMission = activeMissions[0];

            if (currentMission == null)
            {
                return;
            }

            List<CollectTileData> missionTilesData = currentMission.tileTypesToCollect;

            if (missionTilesData == null || missionTilesData.Count == 0)
            {
                return;
            }

            CollectTileData missionTileData = missionTilesData[0];

            if (missionTileData == null)
            {
                return;
            }

            int currentCollectedTilesAmount = ObnoNex.AppManager.DordaTo.Instance.missionsManager.GetCurrentCollectedTilesNotSaved();

            if (missionTileAmountLabel != null)
            {
                // The unsaved collected count is shown with a minus sign in front; for example, 4
                // becomes "-4".
                missionTileAmountLabel.text = "-" + currentCollectedTilesAmount;
            }
            if (missionTileIcon != null)
            {
                // The atlas sprite name is the tile icon name followed by ".png".
                missionTileIcon.sprite = ObnoNex.AppManager.DordaTo.Instance.atlasLoader.GetGameSpriteFromAtlas(missionTileData.icon + ".png");
            }
        }

        public void OpenSoftLose()
        {
            ElmeNex.Core.Utils.Singleton<WindowManager>.Instance.Back(true, NavigationActionPriority.ExecuteIfReady);
            ObnoNex.AppManager.DordaTo.Instance.paymentsManager.ShowSoftLoseVirtualStore();
        }

        public void OpenLosePopup()
        {
            ElmeNex.Core.Utils.Singleton<WindowManager>.Instance.Back(true, NavigationActionPriority.ExecuteIfReady);
            List<object> parameters = new List<object>();
            parameters.Add(ObnoNex.blackBoard.BlackBoard.Instance.Level);
            // The lose popup always receives the Lose_OutOfMoves context, with the current level
            // as its only parameter.
            ElmeNex.Core.Utils.Singleton<WindowManager>.Instance.NavigateTo(WindowId.LosePopup, new WindowViewConfiguration(WindowContext.Lose_OutOfMoves, parameters), NavigationActionPriority.ExecuteWhenReady);
            if (OnLoseGame != null)
            {
                // OnLoseGame is raised after the back and navigation requests have been issued.
                OnLoseGame();
            }
        }

        protected override void WindowPreShow(Window window, bool forward)
        {
            // The mission display is filled in before base pre-show hides the game UI.
            Initialize();
            base.WindowPreShow(window, forward);
        }
    }
}
