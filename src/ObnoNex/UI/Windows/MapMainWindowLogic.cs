/*
 * Handles the map main window's button actions and the missions popup lifecycle. The store,
 * shards, lives and options buttons first close the missions popup, then open their target through
 * WindowManager or the payments manager. Opening the missions popup filters the active missions,
 * hands them to the popup, and adds one-shot handlers that hide or restore the missions button on
 * the view configurator. Those handlers remove themselves, and OnDestroy removes any still
 * attached. Showing or foregrounding the window refreshes the view, and hiding it removes the
 * promotion buttons.
 */
using ElmeNex.Core.Utils;
using ObnoNex.AppManager;
using ObnoNex.Maps;
using ObnoNex.UI.PopUps;
using UnityEngine;
using System.Collections;
using Core.Json.Missions;
using System.Collections.Generic;
using System.Linq;
using ObnoNex.DroidBay;
using ElmeNex.Core;

namespace ObnoNex.UI.Windows
{
    public class MapMainWindowLogic : StarWarsWindowLogic
    {
        #region Events

        public static event System.Action OnOpenMissionsPanel;

        #endregion Events

        #region Properties

        /// <summary>
        /// Asks WindowManager on each read instead of keeping its own state, so it also reflects
        /// popups opened or closed from elsewhere.
        /// </summary>
        public bool ShowingMissionsPopup
        {
            get 
            {
                var windowLogic = WindowManager.Instance.GetActiveWindow(WindowId.MissionsPopup);
                return windowLogic != null;
            }
        }

        #endregion

        #region Fiels

        /// <summary>
        /// Set by CloseMissionsPopup and read later, when the popup's exit animation ends.
        /// </summary>
        private bool _hideMissionsButtonAfterClose = false;

        /// <summary>
        /// Seconds a delayed ShowMissionsPopup waits before opening the popup.
        /// </summary>
        [SerializeField] 
        private float timeToOpenMissionPopup = 0.5f;

        #endregion Fields

        #region OnDestroy
        /// <summary>
        /// Detaches the one-shot popup handlers in case this window is destroyed before the enter
        /// or exit event arrived.
        /// </summary>
        private void OnDestroy()
        {
            OnExitAnimationEnded -= HandleOnExitAnimationEnded_MissionsPopup;
            OnEnter -= HandleOnEnter_MissionsPopup;
        }
        #endregion OnDestroy
        
        
        public void ShopButton()
        {

            CloseMissionsPopup();

            // An input lock in the CheckingInternet context is added before the store opens;
            // nothing in this class removes it.
            InputManager.Instance.AddLockContext(InputManagerLockContext.CheckingInternet);

            DordaTo.Instance.paymentsManager.ShowMainStorePopUp();
        }
        
        public void MemoryShardsButton()
        {
            CloseMissionsPopup();

            WindowManager.Instance.NavigateTo(WindowId.MemoryLockedPopup, new WindowViewConfiguration(new List<object>()), NavigationActionPriority.ExecuteWhenReady);
        }

        public void MoreLivesButton()
        {
            CloseMissionsPopup();

            DordaTo.Instance.paymentsManager.ShowVirtualStore("MoreLives");
        }

        public void OpenOptionsWindow()
        {
            CloseMissionsPopup();

            WindowManager.Instance.NavigateTo(WindowId.OptionsPopup, new WindowViewConfiguration(WindowContext.UI_Android, new List<object>()), NavigationActionPriority.ExecuteWhenReady);
        }


        /// <summary>
        /// Closes the missions popup through the view configurator, which forwards to
        /// CloseMissionsPopup with the button kept.
        /// </summary>
        public void OpenAlbumWindow()
        {
            (Window.WindowViewConfigurator as MapMainViewConfigurator).HideMissionPopup();

            WindowManager.Instance.NavigateTo(WindowId.AlbumPopup, null, NavigationActionPriority.ExecuteWhenReady);
        }

        /// <summary>
        /// Outside an event, goes back only when the DroidBay state machine exists and is in its
        /// planet state, then unloads unused assets; otherwise it does nothing. Inside an event it
        /// exits the event instead.
        /// </summary>
        public void BackButton()
        {
            if(!DordaTo.Instance.eventsController.InEvent)
            {
                if(Singleton<DroidBayFSM>.IsInstanceValid && DroidBayFSM.Instance.IsFsmInPlanetState())
                {
                    WindowManager.Instance.Back(true, NavigationActionPriority.ExecuteWhenReady);
                    Resources.UnloadUnusedAssets();
                }
            }
            else
            {
                DordaTo.Instance.eventsController.ExitEvent();
            }
        }

        public void GoToEvent()
        {
            DordaTo.Instance.eventsController.GoToEventScene();
        }

        /// <summary>
        /// The view is refreshed before the base pre-show runs.
        /// </summary>
        protected override void WindowPreShow(Window window, bool forward)
        {
            (Window.WindowViewConfigurator as MapMainViewConfigurator).UpdateUI();

            base.WindowPreShow(window, forward);
        }

        protected override void WindowOnForeground(Window window)
        {
            (Window.WindowViewConfigurator as MapMainViewConfigurator).UpdateUI();

            base.WindowOnForeground(window);
        }

        /// <summary>
        /// Promotion buttons are destroyed on hide, so they must be added again on the next show.
        /// </summary>
        protected override void WindowHidden(Window window)
        {
            Window.GetWindowComponent<MapMainViewConfigurator>().RemoveAllPromotionsButton();

            base.WindowHidden(window);
        }
        #region Missions

        /// <summary>
        /// Delegates with no mission filter and no missions excluded from the entry animation.
        /// </summary>
        public void ShowMissionsPopup(bool isDelayed = false)
        {
            ShowMissionsPopup(isDelayed, null, null);
        }

        /// <summary>
        /// Returns early when no map controller is valid or the missions popup is already open.
        /// Otherwise it opens the popup now, or after timeToOpenMissionPopup seconds when delayed.
        /// </summary>
        public void ShowMissionsPopup(bool isDelayed = false, List<string> missionsIdToShow = null, List<string> missionsIdToDisableEntryAnim = null)
        {
            if(!MapController.IsInstanceValid || ShowingMissionsPopup)
                return;

            StopCoroutine("ShowMissionPopupDelayed");

            if(isDelayed)
            {
                StartCoroutine(ShowMissionPopupDelayed(missionsIdToShow, missionsIdToDisableEntryAnim));
            }
            else
            {
                OpenMissionsPopup(missionsIdToShow, missionsIdToDisableEntryAnim);
            }
        }

        /// <summary>
        /// Close missions popup
        /// </summary>
        /// <param name="hideMissionsButtonAfterClose">
        /// Hide missions button after closing
        /// Set to TRUE if you want to show missions only once 
        /// </param>
        public void CloseMissionsPopup(bool hideMissionsButtonAfterClose = false)
        {
            if(!ShowingMissionsPopup)
                return;

            // Kept in a field because the button decision is made only later, when the exit
            // animation ends.
            _hideMissionsButtonAfterClose = hideMissionsButtonAfterClose;

            // Subscribed before ClosePopup so the handler is already attached when the exit
            // animation finishes.
            OnExitAnimationEnded += HandleOnExitAnimationEnded_MissionsPopup;
            WindowManager.Instance.ClosePopup(WindowId.MissionsPopup, NavigationActionPriority.ExecuteWhenReady);
        }

        /// <summary>
        /// Ignores other windows' exit events and stays subscribed until the missions popup's event
        /// arrives. With the flag set, the button is shown and then hidden, ending inactive with
        /// showingMissionButton false. Without it, the button is shown with a refreshed badge.
        /// </summary>
        private void HandleOnExitAnimationEnded_MissionsPopup(WindowId windowId)
        {
            if(windowId == WindowId.MissionsPopup)
            {
                OnExitAnimationEnded -= HandleOnExitAnimationEnded_MissionsPopup;

                if(_hideMissionsButtonAfterClose)
                {
                    (Window.WindowViewConfigurator as MapMainViewConfigurator).ShowMissionsButton(false);
                    (Window.WindowViewConfigurator as MapMainViewConfigurator).HideMissionsButton(true);
                }
                else
                    (Window.WindowViewConfigurator as MapMainViewConfigurator).ShowMissionsButton(false);
            }
        }
        
        private IEnumerator ShowMissionPopupDelayed(List<string> missionsIdToShow = null, List<string> missionsIdToDisableEntryAnim = null)
        {
            yield return new WaitForSeconds(timeToOpenMissionPopup);

            OpenMissionsPopup(missionsIdToShow, missionsIdToDisableEntryAnim);
        }

        /// <summary>
        /// When no missions match, no popup opens, OnOpenMissionsPanel is not raised and no enter
        /// handler is added.
        /// </summary>
        private void OpenMissionsPopup(List<string> missionsIdToShow = null, List<string> missionsIdToDisableEntryAnim = null)
        {
            var missionsData = SelectCurrentMissions(missionsIdToShow);
            if(missionsData == null || missionsData.Count == 0)
                return;

            MissionsPopupInfo popupInfo = new MissionsPopupInfo();
            popupInfo.missionsData = missionsData;
            popupInfo.entryAnimDisabledMissionIds = missionsIdToDisableEntryAnim;

            WindowViewConfiguration viewConfig = new WindowViewConfiguration(new List<object>() { popupInfo } );

            if(OnOpenMissionsPanel != null)
                OnOpenMissionsPanel();

            // The one-shot handler hides the missions button once the popup has entered.
            OnEnter += HandleOnEnter_MissionsPopup;
            WindowManager.Instance.NavigateTo(WindowId.MissionsPopup, viewConfig, NavigationActionPriority.ExecuteWhenReady);
        }

        /// <summary>
        /// A null or empty filter returns the active list itself. Otherwise it keeps the missions
        /// whose id is in the filter, in active order: active A, B, C with filter [C, A] yields [A,
        /// C]. A filter matching nothing yields an empty list, which OpenMissionsPopup treats as no
        /// popup.
        /// </summary>
        private List<AbstractMission> SelectCurrentMissions(List<string> selectMissionIds)
        {
            List<AbstractMission> currentMissions = DordaTo.Instance.missionsManager.GetCurrentActiveMissions();
            if(currentMissions == null || currentMissions.Count == 0)
                return null;

            List<AbstractMission> selectedMissions;
            if(selectMissionIds != null && selectMissionIds.Count > 0)
            {
                selectedMissions = currentMissions.Where(missionData => selectMissionIds.Contains(missionData.id)).ToList();
            }
            else
                selectedMissions = currentMissions;

            return selectedMissions;
        }

        /// <summary>
        /// Ignores other windows' enter events and unsubscribes after the first missions popup
        /// enter.
        /// </summary>
        private void HandleOnEnter_MissionsPopup(WindowId windowId)
        {
            if(windowId == WindowId.MissionsPopup)
            {
                OnEnter -= HandleOnEnter_MissionsPopup;

                (Window.WindowViewConfigurator as MapMainViewConfigurator).HideMissionsButton();
            }
        }

        #endregion
    }
}
