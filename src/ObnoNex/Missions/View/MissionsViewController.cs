/*
 * Drives the missions UI on the map. It shows and hides the missions popup and button on the
 * current map window and runs two coroutine sequences. The map missions process flies a collected
 * tile to its mission, announces a newly active mission with a motivator and dialog, and presents
 * completed and pulsating missions, collecting auto-collected ones itself. The collect rewards
 * process closes the missions popup, opens a background popup, shows the character XP popup and,
 * on level up, the rewards popup, then marks the mission collected and refreshes the UI. Each
 * waiting step subscribes a one-shot handler to a static event, which unsubscribes itself and sets
 * the bool flag the coroutine polls each frame. Input stays locked through the sequences except
 * while the player must act on a dialog or popup.
 */
using ElmeNex;
using Core.Json.Missions;
using DG.Tweening;
using ElmeNex.Core.Utils;
using ObnoNex.AppManager;
using ObnoNex.Audio;
using ObnoNex.blackBoard;
using UnityEngine;
using System.Collections;
using ObnoNex.Maps;
using ObnoNex.Maps.Bases;
using ObnoNex.UI;
using ObnoNex.UI.PopUps;
using ObnoNex.UI.Windows;
using System;
using System.Collections.Generic;
using ObnoNex.DroidBay;
using ObnoNex.RewardsSystem;

namespace ObnoNex.Missions.View
{
    /// <summary>
    /// Coroutines started here belong to this component, so Unity stops them if its GameObject is
    /// deactivated or destroyed; the guard and wait flags are then left as they were.
    /// </summary>
    public class MissionsViewController : MonoBehaviour
    {
        #region delegates
      
        /// <summary>
        /// Raised as the first step of MapMissionsProcessLogic, before the guard flag is set and
        /// input is locked.
        /// </summary>
        public static Action OnStartMapMissionsProcess;
        /// <summary>
        /// Raised after input is unlocked, leftover handlers are removed and the guard flag is
        /// cleared.
        /// </summary>
        public static Action OnFinishMapMissionsProcess;
        /// <summary>
        /// Raised right after _executingCollectMissions is set, before input is locked or the
        /// mission is looked up.
        /// </summary>
        public static Action OnStartCollectRewardProcess;
        /// <summary>
        /// Receives the collected mission's character name, or null when the mission id is not
        /// found in the missions manager.
        /// </summary>
        public static Action<string> OnFinishCollectRewardProcess;
        /// <summary>
        /// Receives the mission id each time ShowRewardPopup navigates to the rewards popup.
        /// </summary>
        public static Action<string> OnCharacterRewardShowed;


        /// <summary>
        /// Instantiated once per collect-tile stage; without a CollectTilesReward component on the
        /// instance, that stage ends at once without waiting for a movement.
        /// </summary>
        public GameObject collectTileMissionsRewardPrefab;

        /// <summary>
        /// Passed to the map configurator when a motivator is shown and compared on
        /// OnMotivatorEnded, so that only this motivator's end releases the wait in ShowMotivator.
        /// </summary>
        private const string MOTIVATOR_KEY = "characterDialog";

        #endregion

        #region private members

        /// <summary>
        /// Set by DroidBayWindow_OnMotivatorEnded, or directly when no motivator can be shown;
        /// ShowMotivator polls it every frame.
        /// </summary>
        private bool isMotivatorEnded;
        /// <summary>
        /// Makes LockInput and UnlockInput idempotent; it is a single bool rather than a count, so
        /// one UnlockInput releases the lock however many LockInput calls came before it.
        /// </summary>
        private bool inputLocked;
        /// <summary>
        /// Polled by MapCollectTileMissionProcess until the tile reward finishes its movement.
        /// </summary>
        private bool _finishDoobering;

        /// <summary>
        /// Pair of wait flags for ShowCharacterDialogProcess: the first gates unlocking input, the
        /// second gates relocking it.
        /// </summary>
        private bool _entryAnimationFinished;
        private bool _exitCharacterDialog;

        /// <summary>
        /// Wait flags for the popup steps; each is cleared before its event is subscribed and set
        /// only by that event's handler.
        /// </summary>
        private bool _missionsPopupConfigured;
        private bool _missionsPopupShowed;
        private bool _focusedOnMission;
        /// <summary>
        /// Guard flags; while one is true, the matching public Execute method ignores new calls
        /// instead of queueing them.
        /// </summary>
        private bool _executingMapMissionsProcess;
        private bool _executingCollectMissions;

        /// <summary>
        /// Wait flags of the collect rewards sequence, one per popup step it waits on.
        /// </summary>
        private bool _enteringBackground;
        private bool _closingMissionsPopup;
        private bool _showingRewardXP;
        private bool _showingReward;
       /// <summary>
       /// Set by ShowRewardXPProcess, either from the mission data when no XP popup is shown or
       /// from the XP popup's close event; it decides whether the rewards popup is shown.
       /// </summary>
       private bool _hasLeveledUp;
       
        #endregion

        #region unity methods

        /// <summary>
        /// Unity creates MonoBehaviours itself; all setup happens in Awake.
        /// </summary>
        public MissionsViewController()
        {
        }

        /// <summary>
        /// These subscriptions last for the component's lifetime; the motivator and per-step
        /// process handlers are instead added just before each wait.
        /// </summary>
        private void Awake()
        {
            DroidBayFSM.OnUnloadedPlanet += HandleOnUnloadedPlanet;
            PlanetLevelButton.OnOpenedLevelInfo += HandleOnOpenedLevelInfo;
            HeroicLevelButton.OnOpenedLevelInfo += HandleOnOpenedLevelInfo;
            HeroicLevelButton.OnOpenedMemoryKeyRequest += HandleOnOpenedLevelInfo;
            EventLevelButton.OnOpenedLevelInfo += HandleOnOpenedLevelInfo;
            EventCheckpointLevelButton.OnOpenedLevelInfo += HandleOnOpenedLevelInfo;
            PaymentsManager.OnInitStoreShowing += HandleOnInitStoreShowing;
        }

        /// <summary>
        /// The events are static, so each handler added in Awake must be removed here, or the event
        /// would keep calling this destroyed component.
        /// </summary>
        private void OnDestroy()
        {
            DroidBayFSM.OnUnloadedPlanet -= HandleOnUnloadedPlanet;
            MapMainViewConfigurator.OnMotivatorEnded -= DroidBayWindow_OnMotivatorEnded;
            PlanetLevelButton.OnOpenedLevelInfo -= HandleOnOpenedLevelInfo;
            HeroicLevelButton.OnOpenedLevelInfo -= HandleOnOpenedLevelInfo;
            HeroicLevelButton.OnOpenedMemoryKeyRequest -= HandleOnOpenedLevelInfo;
            EventLevelButton.OnOpenedLevelInfo -= HandleOnOpenedLevelInfo;
            EventCheckpointLevelButton.OnOpenedLevelInfo -= HandleOnOpenedLevelInfo;
            PaymentsManager.OnInitStoreShowing -= HandleOnInitStoreShowing;

            //Process events
            DesubscribeMapProccessEvents();
            // Removes one-shot handlers that a sequence interrupted by destruction may have left
            // subscribed.
            DesubscribeCollectRewardsProcessEvents();
        }

        #endregion

        #region initialization

        public void InitComponent()
        {
        }

        #endregion

        #region public methods

        /// <summary>
        /// Does nothing unless the current window's configurator is a MapMainViewConfigurator.
        /// </summary>
        public void HideMissionsPopup()
        {
            MapMainViewConfigurator configurator = GetMapMainConfigurator();
            if (configurator == null) return;

            configurator.HideMissionPopup(false);
        }

        /// <summary>
        /// Both lists may be null; they are passed to the configurator unchanged, the second naming
        /// missions whose entry animation must not play on opening.
        /// </summary>
        public void ShowMissionsPopup(List<string> missionsIdToShow = null, List<string> missionsIdToDisableEntryAnim = null)
        {
            MapMainViewConfigurator configurator = GetMapMainConfigurator();
            if (configurator == null) return;

            configurator.ShowMissionPopup(true, missionsIdToShow, missionsIdToDisableEntryAnim);
        }

        /// <summary>
        /// An empty or null id skips its stage. StartCoroutine runs MapMissionsProcessLogic
        /// synchronously up to its first yield, so the guard flag is already true when this returns
        /// and a second call in the same frame is ignored.
        /// </summary>
        public void ExecuteMapMissionsProcess(string newCollectTileMissionId, string newCollectTileSpriteName, string newActiveMissionId, string newCompletedMissionId, string newPulsatingMissionId)
        {
            if (_executingMapMissionsProcess) return;

            StartCoroutine(MapMissionsProcessLogic(newCollectTileMissionId, newCollectTileSpriteName, newActiveMissionId, newCompletedMissionId, newPulsatingMissionId));
        }

        /// <summary>
        /// The popup is reopened on finish only if showMissionsPopupOnFinish is true and no
        /// tutorial is playing at that point.
        /// </summary>
        public void ExecuteCollectRewardsProcess(string missionId, bool showMissionsPopupOnFinish = true)
        {
            if (_executingCollectMissions) return;
            
            StartCoroutine(ExecuteCollectRewardsProcessLogic(missionId, showMissionsPopupOnFinish));
        }

        public void ShowMissionsButton()
        {
            MapMainViewConfigurator configurator = GetMapMainConfigurator();
            if (configurator == null) return;

            configurator.ShowMissionsButton(true);
        }
        
        /// <summary>
        /// This only ever shows the button; it is hidden elsewhere, by UpdateMissionsUI or the
        /// planet unload handler.
        /// </summary>
        public void UpdateUI()
        {
            MapMainViewConfigurator configurator = GetMapMainConfigurator();
            if (configurator == null) return;
            
            // We should show mission button when having active missions
            if (DordaTo.Instance.missionsManager.HasActiveMissions())
            {
                configurator.ShowMissionsButton(true);
            }
                
            // It should be passed here before updating the missions data, since another interface can be open in this same frame
            MapMainViewConfigurator currentConfigurator = GetMapMainConfigurator();
            if (currentConfigurator != null)
            {
                currentConfigurator.UpdateUI();
            }
        }

        #endregion

        #region event methods

        /// <summary>
        /// The planet name is not used; an open missions popup is hidden, otherwise only the
        /// missions button is.
        /// </summary>
        private void HandleOnUnloadedPlanet(string planet)
        {
            MapMainViewConfigurator configurator = GetMapMainConfigurator();
            if (configurator == null) return;

            if (IsShowingMissionsPopup())
            {
                configurator.HideMissionPopup(true);
            }
            else
            {
                configurator.HideMissionsButton(true);
            }
        }

        /// <summary>
        /// The level number is ignored; opening any level info, heroic memory key request or store
        /// closes the missions popup.
        /// </summary>
        private void HandleOnOpenedLevelInfo(int levelNumber)
        {
            HideMissionsPopup();
        }

        private void HandleOnInitStoreShowing()
        {
            HideMissionsPopup();
        }

        /// <summary>
        /// Motivators started with other keys keep this handler subscribed, so the wait continues
        /// until the matching key arrives.
        /// </summary>
        private void DroidBayWindow_OnMotivatorEnded(string obj)
        {
            if (obj == MOTIVATOR_KEY)
            {
                MapMainViewConfigurator.OnMotivatorEnded -= DroidBayWindow_OnMotivatorEnded;
                isMotivatorEnded = true;
            }
        }

        /// <summary>
        /// Stages run strictly in order, each awaited: tile collect, mission activation, mission
        /// completion, then the pulsating mission. Example: with only newActiveMissionId "A" and
        /// newCompletedMissionId "B", the tile stage exits at once, activation shows the new
        /// mission motivator and dialog, opens the popup with entry animations disabled for A and B
        /// and focuses A, then the completed stage presents B.
        /// </summary>
        private IEnumerator MapMissionsProcessLogic(string newCollectTileMissionId, string newCollectTileSpriteName, string newActiveMissionId, string newCompletedMissionId, string newPulsatingMissionId)
        {
            if (OnStartMapMissionsProcess != null)
                OnStartMapMissionsProcess();

            _executingMapMissionsProcess = true;
            LockInput();

            yield return StartCoroutine(MapCollectTileMissionProcess(newCollectTileMissionId, newCollectTileSpriteName));
            
            yield return StartCoroutine(MapActivateMissionProcess(newActiveMissionId, newCompletedMissionId));

            yield return StartCoroutine(MapCompletedMissionProcess(newCompletedMissionId));
            
            //When missions popup is oppened, show completed mission when the activation mission has been show
            if (!string.IsNullOrEmpty(newPulsatingMissionId))
            {
                // The pulsating mission goes through the same completed-mission flow; afterwards
                // it is shown as available only if some popup is current and the missions popup
                // logic can be found.
                yield return StartCoroutine(MapCompletedMissionProcess(newPulsatingMissionId));
                
                if (Singleton<WindowManager>.Instance.CurrentPopup != null)
                {
                    MissionsPopupWindowLogic logic = GetMissionsPopupLogic();
                    if (logic != null)
                        logic.ShowMissionAvailable(newPulsatingMissionId);
                }

                // Cleared on the manager once shown, so the same mission is not presented again.
                DordaTo.Instance.missionsManager.newPulsatingMissionIdToShow = String.Empty;
            }
            
            UnlockInput();

            // Removes handlers left behind by any stage that exited before its awaited event
            // fired.
            DesubscribeMapProccessEvents();
            _executingMapMissionsProcess = false;

            if (OnFinishMapMissionsProcess != null)
                OnFinishMapMissionsProcess();
            yield return null;
        }

        /// <summary>
        /// Opens the popup if needed, focuses the mission so the flying tile lands where it is
        /// visible, then waits for the tile reward to finish its movement.
        /// </summary>
        private IEnumerator MapCollectTileMissionProcess(string missionId, string tileSpriteName)
        {
            if(string.IsNullOrEmpty(missionId))
                yield break;

            if (!IsShowingMissionsPopup())
            {
                // Entry animation is suppressed on opening because
                // FocusOnMissionInMissionsPopupLogic plays it once the mission is focused.
                List<string> missionIdsToDisableEntryAnimations = new List<string>();
                missionIdsToDisableEntryAnimations.Add(missionId);
                if (!string.IsNullOrEmpty(missionId))
                    missionIdsToDisableEntryAnimations.Add(missionId);
                
                yield return StartCoroutine(ShowMissionsPopupLogic(missionIdsToDisableEntryAnimations));
            }

            // When Missions popup is open we must focus on mission to has more visibility to show tile doobering
            yield return StartCoroutine(FocusOnMissionInMissionsPopupLogic(missionId));
            
            GameObject missionRewardInstance = Instantiate (collectTileMissionsRewardPrefab);
            CollectTilesReward collectTilesReward = missionRewardInstance.GetComponent<CollectTilesReward>();

            if (collectTilesReward == null)
            {
                _finishDoobering = true;
                yield break;
            }

            // Cleared only after the component is known to exist, so the early exit above never
            // leaves the wait flag false.
            _finishDoobering = false;
            CollectTilesReward.OnFinishedMovement+=HandleOnFinishedMovement_CollectTilesReward;
            collectTilesReward.Execute(tileSpriteName, missionId, -1);

            // HandleOnFinishedMovement_CollectTilesReward unsubscribes itself and sets the flag
            // that ends this loop.
            while (!_finishDoobering)
                yield return null;

            yield return null;
        }

        /// <summary>
        /// Handlers are subscribed before opening the popup so an event raised right away is not
        /// missed. Input is unlocked between the dialog's entry animation and its exit so the
        /// player can step through it, then locked again for the rest of the sequence. A null info
        /// returns at once.
        /// </summary>
        private IEnumerator ShowCharacterDialogProcess(CharacterDialoguePopupInfo characterDialogueInfo)
        {          
            _entryAnimationFinished = false;
            _exitCharacterDialog = false;
            
            RenneZoWindowLogic.OnEntryAnimationEnded += HandleOnEntryAnimationEnded_CharacterDialogPopup;
            RenneZoWindowLogic.OnExit += HandleOnExit_CharacterDialogPopup;
            
            bool validOpen = ShowCharacterDialogPopup(characterDialogueInfo);
            if (!validOpen) yield break;
            
            while (!_entryAnimationFinished)
                yield return null;
            
            UnlockInput();
            
            while (!_exitCharacterDialog)
                yield return null;
            
            LockInput();
            yield return null;
        }

        /// <summary>
        /// Any open album popup is closed first; both actions use ExecuteWhenReady, so the window
        /// manager runs them when it is ready. Returns false only for null info.
        /// </summary>
        bool ShowCharacterDialogPopup(CharacterDialoguePopupInfo activationInfo)
        {
            if (activationInfo == null)
                return false;
            
            var newDialogConfig = new WindowViewConfiguration(new List<object>() { activationInfo });
            Singleton<WindowManager>.Instance.ClosePopup(WindowId.AlbumPopup, NavigationActionPriority.ExecuteWhenReady);
            Singleton<WindowManager>.Instance.NavigateTo(WindowId.CharacterDialoguePopup, newDialogConfig, NavigationActionPriority.ExecuteWhenReady);

            return true;
        }

        /// <summary>
        /// The new mission motivator is always shown for a non-empty id; opening and focusing the
        /// popup happen only when the mission exists and has an activation dialog.
        /// </summary>
        private IEnumerator MapActivateMissionProcess(string activeMissionId, string completedMissionId)
        {
            if (string.IsNullOrEmpty(activeMissionId))
                yield break;

            // Show new mission motivator
            yield return StartCoroutine(ShowMotivator(Singleton<DordaTo>.Instance.localization.Get(@"new_mission"), MapMainViewConfigurator.WindowMotivatorsEnum.LeftToRight_LevelUp));

            AbstractMission missionData = Singleton<DordaTo>.Instance.missionsManager.GetMission(activeMissionId);
            if (missionData == null)
                yield break;

            if (!missionData.GetHasActivationDialog())
                yield break;

            CharacterDialoguePopupInfo characterDialogPopUpInfo = new CharacterDialoguePopupInfo();
            characterDialogPopUpInfo.audioVOKey = missionData.keyVOWhenFinishDialogs;
            characterDialogPopUpInfo.dialogs = missionData.activationDialog;


            yield return StartCoroutine(ShowCharacterDialogProcess(characterDialogPopUpInfo));

            if (!IsShowingMissionsPopup())
            {
                List<string> missionIdsToDisableEntryAnimations = new List<string>();
                missionIdsToDisableEntryAnimations.Add(activeMissionId);

                // The completed mission is also kept from animating on opening, since the
                // completed stage that follows focuses it and plays its animation then.
                if (!string.IsNullOrEmpty(completedMissionId))
                    missionIdsToDisableEntryAnimations.Add(completedMissionId);

                yield return StartCoroutine(ShowMissionsPopupLogic(missionIdsToDisableEntryAnimations));
            }

            // Focus on mission
            yield return StartCoroutine(FocusOnMissionInMissionsPopupLogic(activeMissionId));
            
            yield return null;
        }

        /// <summary>
        /// A motivator is shown only for progress-event missions flagged for it. Input is unlocked
        /// after focus only for missions that are not auto-collected, letting the player collect
        /// them; auto-collected ones run the collect logic directly here, bypassing the public
        /// guard and never reopening the popup.
        /// </summary>
        private IEnumerator MapCompletedMissionProcess(string missionId)
        {
            if (string.IsNullOrEmpty(missionId))
                yield break;
            
            AbstractMission missionData = DordaTo.Instance.missionsManager.GetMission(missionId);
            if (missionData == null)
                yield break;

            bool autoCollected = missionData.isAutoCollectedWhenCompleted;

            // Show completed mission motivator
            if (missionData.GetMissionType() == MissionType.PROGRESS_EVENT && missionData.showCompletedMotivator)
            {
                yield return StartCoroutine(ShowMotivator(Singleton<DordaTo>.Instance.localization.Get(@"event_completed"), MapMainViewConfigurator.WindowMotivatorsEnum.EventComplete));
            }
            

            if (!IsShowingMissionsPopup())
            {
                List<string> missionIdsToDisableEntryAnimations = new List<string>();
                missionIdsToDisableEntryAnimations.Add(missionId);
                yield return StartCoroutine(ShowMissionsPopupLogic(missionIdsToDisableEntryAnimations));
            }

            yield return StartCoroutine(FocusOnMissionInMissionsPopupLogic(missionId, !autoCollected));

            if (missionData.GetHasCompletedDialog())
            {
                CharacterDialoguePopupInfo characterDialogPopUpInfo = new CharacterDialoguePopupInfo();
                characterDialogPopUpInfo.audioVOKey = missionData.keyVOWhenFinishCompletedDialogs;
                characterDialogPopUpInfo.dialogs = missionData.completedDialog;
                
                yield return StartCoroutine(ShowCharacterDialogProcess(characterDialogPopUpInfo));
            }

            if (autoCollected)
            {
                // Two seconds with the mission focused, then the tap-complete state, then one more
                // second before the rewards sequence closes the popup.
                yield return new WaitForSeconds(2);
                
                MissionsPopupWindowLogic missionsPopupWindowLogic = GetMissionsPopupLogic();
                if (missionsPopupWindowLogic != null)
                {
                    missionsPopupWindowLogic.ShowMissionTapComplete(missionId);
                }
                
                yield return new WaitForSeconds(1);
                
                yield return StartCoroutine(ExecuteCollectRewardsProcessLogic(missionId, false));
            }

            yield return null;
        }

        /// <summary>
        /// Ends immediately when the text is empty or the current window is not the map window.
        /// Otherwise it shows the motivator under MOTIVATOR_KEY and waits until the matching end
        /// event arrives.
        /// </summary>
        private IEnumerator ShowMotivator(string text, MapMainViewConfigurator.WindowMotivatorsEnum motivatorFlow)
        {
            if(DordaTo.IsInstanceValid && Singleton<WindowManager>.IsInstanceValid)
            {
                if (string.IsNullOrEmpty(text))
                {
                    isMotivatorEnded = true;
                    yield break;
                }

                MapMainViewConfigurator configurator = GetMapMainConfigurator();

                if (configurator == null)
                {
                    isMotivatorEnded = true;
                    yield break;
                }

                isMotivatorEnded = false;
                MapMainViewConfigurator.OnMotivatorEnded += DroidBayWindow_OnMotivatorEnded;
                configurator.ShowMotivator(text, motivatorFlow, MOTIVATOR_KEY);
            }

            while (!isMotivatorEnded)
                yield return null;
        }

        /// <summary>
        /// Waits for two events in turn: the popup's mission items being configured, then its panel
        /// opening. If the popup logic cannot be found after configuration, it returns without
        /// waiting for the panel.
        /// </summary>
        private IEnumerator ShowMissionsPopupLogic(List<string> missionIdsToDisableEntryAnimation = null)
        {
            if (!Singleton<WindowManager>.IsInstanceValid)
                yield break;

            _missionsPopupConfigured = false;
            _missionsPopupShowed = false;
            MissionsPopupConfigurator.OnConfiguredMissionItems += HandleOnConfiguredMissionItems;
            MissionsPopupWindowLogic.OnOpenMissionsPanel += HandleOnOpenMissionsPanel;

            ShowMissionsPopup(null, missionIdsToDisableEntryAnimation);
            
            while (!_missionsPopupConfigured)
                yield return null;

            MissionsPopupWindowLogic logic = GetMissionsPopupLogic();
            if (logic == null)
                yield break;
            
            while (!_missionsPopupShowed)
                yield return null;
            
            yield return null;
        }

        /// <summary>
        /// Returns at once unless a popup is current, the map window reports the missions popup as
        /// showing and its logic is found; otherwise it waits for OnFocusOnMission before playing
        /// the mission's entry animation.
        /// </summary>
        private IEnumerator FocusOnMissionInMissionsPopupLogic(string missionId, bool unlockInputAfterFocused = false)
        {
            if (!Singleton<WindowManager>.IsInstanceValid || Singleton<WindowManager>.Instance.CurrentPopup == null ||
                !IsShowingMissionsPopup())
                yield break;
            
            MissionsPopupWindowLogic logic = GetMissionsPopupLogic();
            if (logic == null)
                yield break;

            _focusedOnMission = false;
            MissionsPopupWindowLogic.OnFocusOnMission += HandleOnFocusOnMission;
            
            logic.FocusOnMission(missionId);
            while (!_focusedOnMission)
                yield return null;
            
            // Used by the completed stage so the player can tap a mission that is not
            // auto-collected.
            if (unlockInputAfterFocused)
                UnlockInput();

            // Execute entry animation for mission only when focused. When user has scroll, new mission can bee free on screen and it is not logical show entry animation
            logic.ExecuteEntryAnimationForMission(missionId);
            
            yield return null;
        }

        /// <summary>
        /// Each handler below unsubscribes itself before setting its flag, so later raises of the
        /// same event do not change the flag while another step waits.
        /// </summary>
        private void HandleOnFinishedMovement_CollectTilesReward()
        {
            CollectTilesReward.OnFinishedMovement-=HandleOnFinishedMovement_CollectTilesReward;
            _finishDoobering = true;
        }

        /// <summary>
        /// The dialog events fire for every window, so the WindowId filter keeps other popups from
        /// releasing the dialog waits.
        /// </summary>
        private void HandleOnEntryAnimationEnded_CharacterDialogPopup(WindowId windowId)
        {
            if(windowId!=WindowId.CharacterDialoguePopup)
                return;
            
            RenneZoWindowLogic.OnEntryAnimationEnded -= HandleOnEntryAnimationEnded_CharacterDialogPopup;
            _entryAnimationFinished = true;
        }
        
        private void HandleOnExit_CharacterDialogPopup(WindowId windowId)
        {
            if(windowId!=WindowId.CharacterDialoguePopup)
                return;
            
            RenneZoWindowLogic.OnExit -= HandleOnExit_CharacterDialogPopup;
            _exitCharacterDialog = true;
        }

        private void HandleOnConfiguredMissionItems(List<GameObject> obj)
        {
            MissionsPopupConfigurator.OnConfiguredMissionItems -= HandleOnConfiguredMissionItems;
            _missionsPopupConfigured = true;
        }

        private void HandleOnOpenMissionsPanel()
        {
            MissionsPopupWindowLogic.OnOpenMissionsPanel -= HandleOnOpenMissionsPanel;
            _missionsPopupShowed = true;
        }

        private void HandleOnFocusOnMission()
        {
            MissionsPopupWindowLogic.OnFocusOnMission -= HandleOnFocusOnMission;
            _focusedOnMission = true;
        }

        /// <summary>
        /// Removing a handler that is not subscribed has no effect on a C# event, so this can run
        /// whatever stage the process reached.
        /// </summary>
        private void DesubscribeMapProccessEvents()
        {
           CollectTilesReward.OnFinishedMovement -= HandleOnFinishedMovement_CollectTilesReward;
            RenneZoWindowLogic.OnEntryAnimationEnded -= HandleOnEntryAnimationEnded_CharacterDialogPopup;
            RenneZoWindowLogic.OnExit -= HandleOnExit_CharacterDialogPopup;

            MissionsPopupConfigurator.OnConfiguredMissionItems -= HandleOnConfiguredMissionItems;
            MissionsPopupWindowLogic.OnOpenMissionsPanel -= HandleOnOpenMissionsPanel;
            MissionsPopupWindowLogic.OnFocusOnMission -= HandleOnFocusOnMission;
        }

        /// <summary>
        /// Sequence: close the missions popup, open the background popup, show XP, show rewards
        /// only if a level up was reported, mark collected, refresh the missions UI, close the
        /// background and start the manager's map missions process. An unknown mission id undoes
        /// the guard and input lock and reports null.
        /// </summary>
        private IEnumerator ExecuteCollectRewardsProcessLogic(string missionId, bool showMissionsPopupOnFinish)
        {
            _executingCollectMissions = true;
            if (OnStartCollectRewardProcess != null)
                OnStartCollectRewardProcess();
            
            LockInput();
            
            AbstractMission missionData = DordaTo.Instance.missionsManager.GetMission(missionId);
            if (missionData == null)
            {
                _executingCollectMissions = false;
                UnlockInput();

                if(OnFinishCollectRewardProcess != null)
                    OnFinishCollectRewardProcess(null);
                
                yield break;
            }
            
            yield return StartCoroutine(CloseMissionsProcess());
            
            yield return StartCoroutine(ShowBackgroundPopupProcess());
            
            yield return StartCoroutine(ShowRewardXPProcess(missionData));
            // The level-up result comes from the XP step just awaited, either from mission data or
            // from the XP popup's close argument.
            if (_hasLeveledUp)
            {
                yield return StartCoroutine(ShowRewardsPopupProcess(missionData));
            }

            // Marked collected after all popups close and before UpdateMissionsUI asks the manager
            // to refresh its map missions data.
            DordaTo.Instance.missionsManager.SetMissionAsCollected(missionData.id);

            if (DordaTo.Instance.tutorialsManager.IsPlayingTutorial())
            {
                showMissionsPopupOnFinish = false;
            }
            
            UpdateMissionsUI(showMissionsPopupOnFinish);
            
            _executingCollectMissions = false;
            
            // One frame passes after the UI refresh before the background popup is closed.
            yield return null;
            
            Singleton<WindowManager>.Instance.ClosePopup(WindowId.BackgroundPopup, NavigationActionPriority.ExecuteWhenReady);

            DordaTo.Instance.missionsManager.ExecuteMapMissionsProcess(true, false, true);
            
            DesubscribeCollectRewardsProcessEvents();
            UnlockInput();
            if(OnFinishCollectRewardProcess != null)
                OnFinishCollectRewardProcess(missionData.Character.characterName);
        }

        /// <summary>
        /// Requests the hide again every half second; the loop ends only when OnCloseMissionsPanel
        /// fires and its handler clears _closingMissionsPopup.
        /// </summary>
        private IEnumerator CloseMissionsProcess()
        {
            MissionsPopupWindowLogic.OnCloseMissionsPanel += HandleOnCloseMissionsPanel;            
            
            _closingMissionsPopup = true;
            HideMissionsPopup();
            while (_closingMissionsPopup)
            {
                // Close a couple of times to ensure that it is closed
                yield return new WaitForSeconds(0.5f);
                HideMissionsPopup();
            }

            yield return null;
        }

        private void HandleOnCloseMissionsPanel()
        {
            MissionsPopupWindowLogic.OnCloseMissionsPanel -= HandleOnCloseMissionsPanel;
            _closingMissionsPopup = false;
        }

        /// <summary>
        /// Navigates to the background popup and waits until its OnOpen event fires.
        /// </summary>
        private IEnumerator ShowBackgroundPopupProcess()
        {
            _enteringBackground = true;
            BackgroundPopUpWindowLogic.OnOpen += HandleFinishBackgroundPopUpEntryAnim;
            
            Singleton<WindowManager>.Instance.NavigateTo(WindowId.BackgroundPopup, null, NavigationActionPriority.ExecuteWhenReady);
            
            while (_enteringBackground)
                yield return null;
            
            yield return null;
        }
        
        private void HandleFinishBackgroundPopUpEntryAnim()
        {
            _enteringBackground = false;
            BackgroundPopUpWindowLogic.OnOpen -= HandleFinishBackgroundPopUpEntryAnim;
        }
        
        /// <summary>
        /// When the character does not show progress XP, no popup opens and the level-up result
        /// comes from the mission. Otherwise input is unlocked for the XP popup and the result
        /// comes from its close event.
        /// </summary>
        private IEnumerator ShowRewardXPProcess(AbstractMission missionData)
        {
            _showingRewardXP = true;

            if (!missionData.Character.ShowProgressXP())
            {
                _showingRewardXP = false;
                _hasLeveledUp = missionData.GetLevelUp();
                yield break;
            }
                
            CharacterProgressPopupWindowLogic.OnClose += HandleCloseShowRewardXP;

            UnlockInput();
            
            ShowRewardXPPopup(missionData);
            
            while (_showingRewardXP)
                yield return null;
            
            LockInput();

            yield return null;
        }

        /// <summary>
        /// Copies the mission's XP reward and the character's level, XP targets and current level
        /// rewards into the info object the XP popup receives.
        /// </summary>
        private void ShowRewardXPPopup(AbstractMission missionData)
        {
            CharacterProgressPopupInfo popUpInfo = new CharacterProgressPopupInfo();
            popUpInfo.missionId = missionData.id;
            popUpInfo.characterLevel = missionData.Character.GetLevel();
            popUpInfo.characterName = missionData.Character.characterName;
            popUpInfo.characterKey = missionData.Character.albumCharacterKey;
            popUpInfo.currentXP = missionData.Character.GetCurrentLevelXP();
            popUpInfo.rewardXP = missionData.XPObtained;
            popUpInfo.targetXP = missionData.Character.GetCurrentLevelTargetXP();
            popUpInfo.levelUp = missionData.GetLevelUp();
            popUpInfo.chapterName = missionData.Character.Chapter.chapterName;
            popUpInfo.rewards = missionData.Character.GetCurrentLevelRewards();
            popUpInfo.characterPrefabBundle = missionData.Character.bundleForProgressPopup;
            popUpInfo.characterPrefabName = missionData.Character.prefabForProgressPopup;
            popUpInfo.nextTargetXP = missionData.Character.GetNextLevelTargetXP();
            popUpInfo.isLastLevel = missionData.Character.GetIsInLastLevel();
            
            WindowViewConfiguration configuration = new WindowViewConfiguration(new List<object>() { popUpInfo });
            // Uses ExecuteIfReady, unlike the background and dialog popups, which use
            // ExecuteWhenReady.
            Singleton<WindowManager>.Instance.NavigateTo(WindowId.CharacterProgressPopup, configuration, NavigationActionPriority.ExecuteIfReady);
        }

        /// <summary>
        /// isLevelUp from the popup replaces the value the mission data would give.
        /// </summary>
        private void HandleCloseShowRewardXP(bool isLevelUp)
        {
            CharacterProgressPopupWindowLogic.OnClose -= HandleCloseShowRewardXP;
            _showingRewardXP = false;
            _hasLeveledUp = isLevelUp;
        }

        /// <summary>
        /// Input is unlocked while the rewards popup is open and locked again once its close event
        /// clears _showingReward.
        /// </summary>
        private IEnumerator ShowRewardsPopupProcess(AbstractMission missionData)
        {
            _showingReward = true;
            UnlockInput();
            
            RewardsPopupWindowLogic.OnClose += HandleOnRewardPopUpClosed;
            
            ShowRewardPopup(missionData);
            
            while (_showingReward)
                yield return null;
            
            LockInput();
   
            yield return null;
        }

        /// <summary>
        /// Converts the character's current level rewards for the user's current map. The
        /// activation list carries the title key first and the rewards second, the title being
        /// "event_reward" during an event and "rewards_title" otherwise.
        /// </summary>
        private void ShowRewardPopup(AbstractMission missionData)
        {
            List<MissionReward> missionRewards = missionData.Character.GetCurrentLevelRewards();
            
            List<Reward> rewards = DordaTo.Instance.missionsManager.ConvertMissionRewardsToRewardsSystem(missionRewards, DordaTo.Instance.memoryCard.user.GetCurrentMap());
            
            List<object> activationParams = new List<object>();
            string title = DordaTo.Instance.eventsController.InEvent ? "event_reward" : "rewards_title";
            activationParams.Add(title);
            activationParams.Add(rewards);

            WindowViewConfiguration configuration = new WindowViewConfiguration(activationParams);
            Singleton<WindowManager>.Instance.NavigateTo(WindowId.RewardsPopup, configuration, NavigationActionPriority.ExecuteIfReady);
            if (OnCharacterRewardShowed != null)
            {
                OnCharacterRewardShowed(missionData.id);
            }
            _showingReward = true;
        }

        private void HandleOnRewardPopUpClosed()
        {
            RewardsPopupWindowLogic.OnClose -= HandleOnRewardPopUpClosed;
            _showingReward = false;
        }

        /// <summary>
        /// The manager data is refreshed even when the current window is not the map window.
        /// Example: with no active missions left and the popup open, the popup is hidden; with none
        /// left and no popup, the button is hidden.
        /// </summary>
        private void UpdateMissionsUI(bool showMissionsPopup)
        {
            // Update missions manager
            DordaTo.Instance.missionsManager.UpdateMapMissionsData();

            // Update UI
            bool isShowingMissions = DordaTo.Instance.missionsManager.HasActiveMissions(); 

            MapMainViewConfigurator configurator = GetMapMainConfigurator();
            if (configurator == null) return;
            if (isShowingMissions)
            {
                if (showMissionsPopup)
                {
                    // Show all missions
                    ShowMissionsPopup();
                }

                // Set missions button with correct info
                configurator.UpdateUI();
            }
            else if (IsShowingMissionsPopup())
            {
                configurator.HideMissionPopup(true);
            }
            else
            {
                // Hide all missions
                configurator.HideMissionsButton(true);
            }
        }

        private void DesubscribeCollectRewardsProcessEvents()
        {
            MissionsPopupWindowLogic.OnCloseMissionsPanel -= HandleOnCloseMissionsPanel;
            BackgroundPopUpWindowLogic.OnOpen -= HandleFinishBackgroundPopUpEntryAnim;
            CharacterProgressPopupWindowLogic.OnClose -= HandleCloseShowRewardXP;
            RewardsPopupWindowLogic.OnClose -= HandleOnRewardPopUpClosed;
        }
        
        /// <summary>
        /// False whenever the current window's logic is not a MapMainWindowLogic.
        /// </summary>
        private bool IsShowingMissionsPopup()
        {
            MapMainWindowLogic mapMainWindowLogic = MapMainWindowLogic();

            if (mapMainWindowLogic == null)
                return false;

            return mapMainWindowLogic.ShowingMissionsPopup;
        }

        /// <summary>
        /// The as cast yields null when the current window is some other window, so callers do
        /// nothing outside the map.
        /// </summary>
        private MapMainViewConfigurator GetMapMainConfigurator()
        {
            if(!Singleton<WindowManager>.IsInstanceValid || Singleton<WindowManager>.Instance.CurrentWindow == null || Singleton<WindowManager>.Instance.CurrentWindow.WindowViewConfigurator == null)
                return null;

            return Singleton<WindowManager>.Instance.CurrentWindow.WindowViewConfigurator as MapMainViewConfigurator;
        }

        /// <summary>
        /// Same checks as GetMapMainConfigurator, applied to the window's logic component.
        /// </summary>
        MapMainWindowLogic MapMainWindowLogic()
        {
            if (!Singleton<WindowManager>.IsInstanceValid || Singleton<WindowManager>.Instance.CurrentWindow == null || Singleton<WindowManager>.Instance.CurrentWindow.WindowLogic == null)
                return null;

            return Singleton<WindowManager>.Instance.CurrentWindow.WindowLogic as MapMainWindowLogic;
        }

        private string GetCurrentChapterName()
        {
            return DordaTo.Instance.memoryCard.user.GetCurrentMap();
        }

        private bool IsRunningTutorial()
        {
            return DordaTo.Instance.tutorialsManager.IsPlayingTutorial();
        }

        /// <summary>
        /// Resources.Load returns null when no sprite exists at that path, in which case this
        /// returns null.
        /// </summary>
        private Texture2D GetTextureFromResources(string spriteName)
        {
            Sprite sprite = Resources.Load<Sprite>(spriteName);
            if (sprite == null)
                return null;

            return sprite.texture;
        }

        /// <summary>
        /// Null when no active missions popup window exists or it has no MissionsPopupWindowLogic
        /// component.
        /// </summary>
        MissionsPopupWindowLogic GetMissionsPopupLogic()
        {
            Window missionWindow = Singleton<WindowManager>.Instance.GetActiveWindow(WindowId.MissionsPopup);
            if (missionWindow == null)
                return null;

            MissionsPopupWindowLogic logic = missionWindow.GetWindowComponent<MissionsPopupWindowLogic>();
            if (logic == null)
                return null;

            return logic;
        }

        /// <summary>
        /// Each of the three systems is locked only if its singleton is alive; the map controller
        /// records this component as the owner of the lock.
        /// </summary>
        private void LockInput()
        {
            if (inputLocked)
                return;

            inputLocked = true;

            if (Singleton<BlackBoard>.IsInstanceValid)
                Singleton<BlackBoard>.Instance.LockEventSystem();

            if (InputManager.IsInstanceValid)
                InputManager.Instance.AddLockContext(InputManagerLockContext.MapFlowAction);

            if (Singleton<MapController>.IsInstanceValid)
                Singleton<MapController>.Instance.DisableInput(this);
        }

        /// <summary>
        /// Mirrors LockInput system by system and does nothing unless a lock is held.
        /// </summary>
        private void UnlockInput()
        {
            if (!inputLocked)
                return;

            inputLocked = false;

            if (Singleton<BlackBoard>.IsInstanceValid)
                Singleton<BlackBoard>.Instance.UnlockEventSystem();

            if (InputManager.IsInstanceValid)
                InputManager.Instance.RemoveLockContext(InputManagerLockContext.MapFlowAction);

            if (Singleton<MapController>.IsInstanceValid)
                Singleton<MapController>.Instance.EnableInput(this);
        }
        #endregion
    }
}
