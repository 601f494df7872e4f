/*
 * Lose panel. On pre-show it registers a lose-condition action, initialises the remaining-goal
 * display, shows either the lost or the infinite battery icon, spawns the chapter's droid under
 * droidPlacement and toggles the hard ribbon. Retry goes ahead only if the lives check runs its
 * callback, which reloads the current scene as a restart. While waiting, it listens for the
 * "MoreLives" store closing so it can cancel the pending retry. Exit sets exitAction and goes
 * back, so the base WindowHidden runs it once the window is hidden.
 */
using System;
using Core.Json.Levels;
using ObnoNex.Game.Match3Engine.GameFlow;
using ObnoNex.Menu.Loading;
using UnityEngine;
using UnityEngine.SceneManagement;
using ObnoNex.blackBoard;
using ObnoNex.AppManager;
using ObnoNex.Utils;

namespace ObnoNex.UI.Windows
{
    public class LosePanelWindowLogic : GamePanelWindowLogic
    {
        [SerializeField]
        [Header("References")]
        private GameObject lostBatteryLife;
        [SerializeField]
        private GameObject infiniteBatteryLife;

        public GameObject hardRibbon;

        [SerializeField]
        private Transform droidPlacement;
        protected const string bb8LosePath = "LosePopup/BB8-LosePopup";
        protected const string r2d2LosePath = "LosePopup/R2D2-LosePopup";
        [SerializeField]
        private RemainGoalUIConfigurator remainGoalUIConfigurator;
        private static Action cachedAction;


        public void Initialize()
        {
            // PanelAction is registered again on every pre-show.
            SWGame.Instance.Logic.AddActionLoseConditionReached(PanelAction);
            remainGoalUIConfigurator.InitComponent();
            
            if (ElmeNex.Core.Utils.Singleton<DordaTo>.Instance.healthController.IsInfiniteLivesActive)
            {
                lostBatteryLife.SetActive(false);
                infiniteBatteryLife.SetActive(true);
            }
            else
            {
                lostBatteryLife.SetActive(true);
                infiniteBatteryLife.SetActive(false);
            }
            InstantiateDroid();

            ConfigureHardRibbon();
        }

        private static string GetDroidPath()
        {
            string result = string.Empty;
            switch (ElmeNex.Core.Utils.Singleton<DordaTo>.Instance.gameChapters[ElmeNex.Core.Utils.Singleton<DordaTo>.Instance.memoryCard.user.GetCurrentMap()].droid)
            {
                case (int)global::Core.Json.DroidEnum.BB8:
                    result = bb8LosePath;
                    break;
                case (int)global::Core.Json.DroidEnum.R2D2:
                    result = r2d2LosePath;
                    break;
            }
            return result;
        }

        protected void InstantiateDroid()
        {
            string droidPath = GetDroidPath();
            // The droid is parented to droidPlacement and its local position, rotation and scale
            // are reset so it sits exactly at the placement.
            GameObject droidObj = UnityEngine.Object.Instantiate<GameObject>(Resources.Load<GameObject>(droidPath), this.droidPlacement);
            droidObj.transform.localPosition = Vector3.zero;
            droidObj.transform.localRotation = Quaternion.identity;
            droidObj.transform.localScale = Vector3.one;
            droidObj.name = droidObj.name.Replace("(Clone)", string.Empty);
        }

        private void ConfigureHardRibbon()
        { 
            AbstractLevel level = ElmeNex.Core.Utils.Singleton<BlackBoard>.Instance.Level;

            // A missing level hides the ribbon; it is shown only when the level's difficulty is at
            // least HARD_DIFFICULTY.
            if (level != null && level.difficulty >= DordaTo.HARD_DIFFICULTY)
            {
                if (hardRibbon != null)
                {
                    hardRibbon.SetActive(true);
                }
            }
            else
            {
                if (hardRibbon != null)
                {
                    hardRibbon.SetActive(false);
                }
            }

        }


        private void OnDestroy()
        {
            // Removes the handler from the static event when this object is destroyed; removing a
            // handler that was never added does nothing.
            PaymentsManager.OnVirtualStoreClosed -= HandleVirtalStoreClosed_Lives;
        }

        public override void Retry()
        {
            base.Retry();
            // Subscribes before the lives check. The callback below removes the handler when the
            // retry goes ahead, and the handler removes itself when the "MoreLives" store closes.
            PaymentsManager.OnVirtualStoreClosed += HandleVirtalStoreClosed_Lives;
            ElmeNex.Core.Utils.Singleton<StarWarsUtils>.Instance.ExecuteIfHasLives(() =>
            {
                PaymentsManager.OnVirtualStoreClosed -= HandleVirtalStoreClosed_Lives;
                // Finishes the lose action and flags a restart before the current scene is
                // reloaded.
                SWGame.Instance.Logic.FinishOneActionLoseConditionReached(false);
                ElmeNex.Core.Utils.Singleton<BlackBoard>.Instance.isRestart = true;
                LoadingScreen.Instance.LoadScene(SceneManager.GetActiveScene().name, Screen.orientation, -1, true, true);
                return;
            }
            );
        }

        public override void Exit()
        {
            base.Exit();
            // The flag and lose-action finish come first. exitAction must be assigned before Back,
            // because pendingExit, already set by base.Exit, makes WindowHidden call DoExit, which
            // invokes exitAction to go to the droid bay.
            ObnoNex.blackBoard.BlackBoard.Instance.cameFromGame = true;
            SWGame.Instance.Logic.FinishOneActionLoseConditionReached(false);
            exitAction = delegate
            {
                ElmeNex.Core.Utils.Singleton<StarWarsUtils>.Instance.GoToDroidBayFromGameOrEvent();
            };
            ElmeNex.Core.Utils.Singleton<WindowManager>.Instance.Back(true, NavigationActionPriority.ExecuteIfReady);

        }

        private bool PanelAction()
        {

            // Returns false unconditionally.
            return false;
        }

        protected override void WindowPreShow(Window window, bool forward)
        {
            // Initialize runs before base pre-show, which hides the game UI when
            // hideGameUIWhenShown is set.
            this.Initialize();
            base.WindowPreShow(window, forward);
        }

        private void HandleVirtalStoreClosed_Lives(string popupId)
        {
            // Store popups with other ids are ignored, and the handler stays subscribed.
            if (popupId == "MoreLives")
            {
                PaymentsManager.OnVirtualStoreClosed -= HandleVirtalStoreClosed_Lives;
                EnableButtons();
                // Clearing pendingRetry stops WindowHidden from retrying, and re-enabling the
                // buttons lets the player choose again.
                pendingRetry = false;
            }
        }
    }
}
