/*
 * Sets up and runs the map scene as a singleton. Awake caches blackboard values and clears two
 * flags, then either runs full setup or only disables the map camera when a valid DroidBayFSM
 * exists. Full setup waits for DordaTo to be ready, then prepares the window manager and runs
 * HandleOnSceneReady, which starts the map flow. After that it registers the raycast camera,
 * enables 3D audio, loads the heroic-images bundle and hooks window enter and exit events. Input
 * locking is a counter shared by window events, forced prelevel opening and OnDestroy. OnDestroy
 * unhooks the events and unloads the bundles.
 */
using UnityEngine;
using ElmeNex.Core.Utils;
using System.Collections;
using System.Collections.Generic;
using ObnoNex.blackBoard;
using System;
using ObnoNex.Maps.Bases.Abstract;
using DG.Tweening;
using ObnoNex.Utils;
using ObnoNex.AppManager;
using ObnoNex.DroidBay;
using Core.Json;
using AssetBundles;

namespace ObnoNex.Maps
{
    public class MapController : Singleton<MapController>
    {
        #region Map Flow Checks
        /// <summary>
        /// When false, OnFlowPreChecks skips the tutorial controller's pre-check hook.
        /// </summary>
        [Header("Map Flow Checks")]
        public bool checkTutorials = true;
        #endregion

        #region References
        [Header("References")]
        public FlowManager flowManager;
        [Header("References")]
        public Camera cameraMap;
        public MovePathCameraBehaviour moveCameraBehaviour;
        public AbstractPathDrawer pathDrawer;
        public CustomActionEnterMapListener customActionEnterMapListener;
        public PortraitAtlasLoader portraitAtlas;
        public GameObject tutorialActionPrefab;
        #endregion

        #region Properties
        /// <summary>
        /// Raised by EnableInput only when the lock count reaches zero, not on every call.
        /// </summary>
        public static event Action OnInputEnabled;

        /// <summary>
        /// Set through IsInputLock by DisableInput and EnableInput.
        /// </summary>
        public bool _isInputLock = false;
        /// <summary>
        /// True if either the counter-driven flag or MapFlowInputLock is set, so emptying the
        /// counter does not unlock while MapFlowInputLock stays true.
        /// </summary>
        public bool IsInputLock
        {
            get
            {
                return _isInputLock || MapFlowInputLock;
            }
            private set
            {
                _isInputLock = value;
            }
        }

        public bool MapFlowInputLock { get; set; }

        /// <summary>
        /// Copies taken in Awake; they keep their values after OnFlowCompleted resets isWin and
        /// cameFromGame on the blackboard.
        /// </summary>
        [HideInInspector]
        public bool cameFromGameBlackBoardCached, isWinBlackboardCached, isFarthestLevelBlackBoardCached, wasAlreadyCompletedBlackBoardCached;
        [HideInInspector]
        public int levelNumberBlackBoardCached;
        /// <summary>
        /// Number of DisableInput calls not yet matched by EnableInput; EnableInput clamps it at
        /// zero.
        /// </summary>
        int inputDisableLock = 0;

        List<FTUEProgressionTweak> customActions;
        /// <summary>
        /// Created on first access; SetCustomEnter appends to it and LaunchOnCustomEnter raises
        /// OnCustomEnter for each entry.
        /// </summary>
        public List<FTUEProgressionTweak> CustomActions
        {
            get
            {
                if (customActions == null)
                {
                    customActions = new List<FTUEProgressionTweak>();
                }
                return customActions;
            }
        }

        /// <summary>
        /// Filled by AddCustomAction without duplicates and pruned by ClearQueuedCustomActions; it
        /// stays null until Awake creates it.
        /// </summary>
        public List<CustomActionEnterMapListener.CustomActionEnterMap> QueuedCustomActions { get; private set; }

        #endregion
        #region MonoBehaviour Methods

        private void Awake()
        {
            QueuedCustomActions = new List<CustomActionEnterMapListener.CustomActionEnterMap>();

            // Caching runs before either setup branch, so the cached values come from the
            // blackboard as the scene was entered.
            VariableCaching();

            if (!Singleton<DroidBayFSM>.IsInstanceValid)
            {
                InitComponent();
            }
            else
            {
                InitAwake();
            }


            // Hooked in both branches; OnFlowPreChecks unhooks itself on its first call, so the
            // tutorial pre-check runs once per controller.
            flowManager.OnFlowPreChecks += OnFlowPreChecks;
        }

        public void VariableCaching()
        {
            cameFromGameBlackBoardCached = Singleton<BlackBoard>.Instance.cameFromGame;
            isWinBlackboardCached = Singleton<BlackBoard>.Instance.isWin;
            isFarthestLevelBlackBoardCached = Singleton<BlackBoard>.Instance.isFarthestLevel;
            wasAlreadyCompletedBlackBoardCached = Singleton<BlackBoard>.Instance.wasAlreadyCompleted;
            levelNumberBlackBoardCached = Singleton<BlackBoard>.Instance.LevelNumber;

            // These two flags are cleared without being cached.
            Singleton<BlackBoard>.Instance.cameFromMap = false;
            Singleton<BlackBoard>.Instance.isRestart = false;
        }

        private void InitAwake()
        {
            cameraMap.enabled = false;
        }

        #endregion
        #region Methods
        public void InitComponent()
        {
            // If DordaTo is not ready yet, setup is deferred. The ready handler is empty,
            // though, so nothing here calls InitComponent again.
            if (DordaTo.IsInstanceValid && DordaTo.isReady)
            {
                if (!Singleton<WindowManager>.Instance.Initialized)
                {
                    // Initialising with DroidBayMain here makes InitWindow see Initialized and
                    // skip its fallback to Empty.
                    Singleton<WindowManager>.Instance.Init(WindowId.DroidBayMain);
                }

                // Runs InitializationCompleted, which starts the flow, before InitWindow navigates
                // to MapMain and before the raycast camera is registered.
                HandleOnSceneReady();

                InitWindow();
                InitVars();
                SetActive3dAudio(true);
                InitBundles();

                moveCameraBehaviour.InitComponent();
                // Camera init is deferred so it runs after moveCameraBehaviour.InitComponent and
                // the rest of this setup.
                StartCoroutine(ActiveMapCameraNextFrame());

                ObnoNex.UI.Windows.RenneZoWindowLogic.OnEnter += HandleOnEnterWindow;
                ObnoNex.UI.Windows.RenneZoWindowLogic.OnExit += HandleOnExitWindow;
            }
            else
            {
                DordaTo.OnDordaToReady += HandleOnDordaToReady;
                ElmeNex.Core.Utils.Singleton<ObnoNex.AppManager.DordaTo>.Instance.InitDordaTo();
            }
        }

        private void InitWindow()
        {
            if (!Singleton<WindowManager>.Instance.Initialized)
            {
                Singleton<WindowManager>.Instance.Init(WindowId.Empty);
            }

            // The main map window is not opened while the events controller reports an event in
            // progress.
            if (!Singleton<DordaTo>.Instance.eventsController.InEvent)
            {
                Singleton<WindowManager>.Instance.NavigateTo(WindowId.MapMain, null, NavigationActionPriority.ExecuteIfReady);
            }
        }

        private void InitVars()
        {
            Singleton<GeneraInputManager>.Instance.Init();
            // Removing and then re-adding the map camera leaves one entry for it; CleanNullCameras
            // drops destroyed cameras in between.
            Singleton<GeneraInputManager>.Instance.RemoveCameraForRaycast(cameraMap);
            Singleton<GeneraInputManager>.Instance.CleanNullCameras();
            Singleton<GeneraInputManager>.Instance.AddNewCameraForRaycast(cameraMap);
        }

        string heroicImagesBundle;
        private void InitBundles()
        {
            // Named after the path drawer object, e.g. a drawer named World1 gives
            // maps/heroicinfo/world1. OnDestroy unloads the same name.
            heroicImagesBundle = "maps/heroicinfo/" + pathDrawer.name.ToLower();
            if (!DordaTo.Instance.configuration.assetBundles.IsAtlasExcluded(heroicImagesBundle))
            {
                AssetBundleDownloadManager.LoadAssetBundle(heroicImagesBundle, false, null, null);
            }
        }

        IEnumerator ActiveMapCameraNextFrame()
        {
            yield return new WaitForEndOfFrame();
            cameraMap.GetComponent<MapCameraController>().InitCamera();
        }

        /// <summary>
        /// Disabling passes null when cameraMap is gone, so it can run during teardown.
        /// </summary>
        private void SetActive3dAudio(bool active)
        {
            if (active)
            {
                if (Singleton<MasterSoundManager>.IsInstanceValid)
                {
                    Singleton<MasterSoundManager>.Instance.Enable3DAudio(cameraMap.gameObject);
                }
            }
            else
            {
                if (Singleton<MasterSoundManager>.IsInstanceValid)
                {
                    if (cameraMap != null)
                    {
                        Singleton<MasterSoundManager>.Instance.Disable3DAudio(cameraMap.gameObject);
                    }
                    else
                    {
                        Singleton<MasterSoundManager>.Instance.Disable3DAudio(null);
                    }
                }
            }
        }

        public void InitializationCompleted()
        {
            // The atlas loads in a coroutine that is not awaited, so portraitAtlas is null until
            // it finishes.
            StartCoroutine(LoadPortraitAtlas());

            ObnoNex.AppManager.DordaTo.Instance.missionsManager.UpdateMapMissionsData();

            pathDrawer.InitPath();

            moveCameraBehaviour.enabled = true;

            ObnoNex.AppManager.DordaTo.Instance.missionsManager.UpdateMissionsUI();

            flowManager.Init(Singleton<DordaTo>.Instance.apteligentController.SendBreadCrum);
            // Hooked before ExecuteFlow, so a completion raised during that call is still handled.
            flowManager.OnFlowCompleted += OnFlowCompleted;
            flowManager.ExecuteFlow();

            // Custom actions are validated only after the flow has been started.
            customActionEnterMapListener.ValidateCustomActions();
        }

        string atlasPortraitBundle;
        /// <summary>
        /// Remembers the last bundle name so the next load unloads it before loading the current
        /// map's bundle.
        /// </summary>
        string oldAtlasPortraitBundle;
        private IEnumerator LoadPortraitAtlas()
        {
            // Cleared first, so portraitAtlas stays null after any early exit or failed load.
            portraitAtlas = null;

            if (!Singleton<DordaTo>.IsInstanceValid)
            {
                Debug.LogError("[DroidBayFSM] - LoadPortraitAtlas: DordaTo is null");
                yield break;
            }

            if (!string.IsNullOrEmpty(oldAtlasPortraitBundle) && !Singleton<DordaTo>.Instance.configuration.assetBundles.IsAtlasExcluded(oldAtlasPortraitBundle))
            {
                AssetBundleDownloadManager.UnloadAssetBundle(oldAtlasPortraitBundle);
            }

            if (Singleton<DordaTo>.Instance.memoryCard != null)
            {
                // One bundle per map, e.g. current map Mars gives textures/atlas/portrait/mars.
                atlasPortraitBundle = "textures/atlas/portrait/" + Singleton<DordaTo>.Instance.memoryCard.user.GetCurrentMap().ToLower();
            }
            else
            {
                // Without a memory card nothing is loaded and oldAtlasPortraitBundle keeps its
                // previous value.
                yield break;
            }

            if ((Singleton<DordaTo>.Instance.configuration.assetBundles == null))
            {
                yield break;
            }

            // An excluded atlas is loaded as the PortraitAtlas prefab from Resources instead of
            // from a bundle.
            if (!Singleton<DordaTo>.Instance.configuration.assetBundles.IsAtlasExcluded(atlasPortraitBundle))
            {
                yield return StartCoroutine(Singleton<RenneZoUtils>.Instance.WaitGetAssetFromBundleAsync<GameObject>(atlasPortraitBundle, "PortraitAtlas", (GameObject go) =>
                {
                    if (go != null)
                    {
                        portraitAtlas = go.GetComponent<PortraitAtlasLoader>();
                    }
                    else
                    {
                        Debug.LogError("[DroidBayFSM] - LoadPortraitAtlas: LoadAssetAsync return a NULL object!");
                    }
                }));
            }
            else
            {
                var loadedPrefab = Resources.Load<GameObject>("PortraitAtlas");
                if (loadedPrefab != null)
                {
                    portraitAtlas = loadedPrefab.GetComponent<PortraitAtlasLoader>();
                }
                else
                {
                    Debug.LogError(string.Format("[DroidBayFSM] - LoadPortraitAtlas: Unable to load {0}", "PortraitAtlas"));
                }
            }

            // Recorded even when the asset came back null, so the next call still unloads this
            // bundle.
            oldAtlasPortraitBundle = atlasPortraitBundle;
        }

        private void OnFlowPreChecks()
        {
            flowManager.OnFlowPreChecks -= OnFlowPreChecks;

            if (checkTutorials)
            {
                Singleton<TutorialMapController>.Instance.HandleOnMapFlowPreChecks();
            }
        }

        void OnFlowCompleted()
        {
            flowManager.OnFlowCompleted -= OnFlowCompleted;
            // Resets the live blackboard flags once the flow has run; the cached copies from Awake
            // are not touched.
            Singleton<BlackBoard>.Instance.isWin = false;
            Singleton<BlackBoard>.Instance.cameFromGame = false;
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            DordaTo.OnDordaToReady -= HandleOnDordaToReady;
            // Removes the handler left behind when ForceOpenPrelevelAfterPathUpdate was called but
            // the line animation never ended.
            AbstractPathDrawer.OnLineAnimationEnded -= PathDrawerOnLineAnimationEnded;

            ObnoNex.UI.Windows.RenneZoWindowLogic.OnEnter -= HandleOnEnterWindow;
            ObnoNex.UI.Windows.RenneZoWindowLogic.OnExit -= HandleOnExitWindow;

            if (flowManager != null)
            {
                flowManager.OnFlowPreChecks -= OnFlowPreChecks;
                flowManager.OnFlowCompleted -= OnFlowCompleted;
            }

            // Adds one to the lock count and stops camera movement; OnInputEnabled is not raised
            // here.
            DisableInput(this);
            SetActive3dAudio(false);
            if (Singleton<GeneraInputManager>.IsInstanceValid)
            {
                Singleton<GeneraInputManager>.Instance.RemoveCameraForRaycast(cameraMap);
                Singleton<GeneraInputManager>.Instance.CleanNullCameras();
            }

            if (Singleton<DordaTo>.IsInstanceValid)
            {
                // Only names that are not excluded went through AssetBundleDownloadManager, so
                // only those are unloaded.
                if (!Singleton<DordaTo>.Instance.configuration.assetBundles.IsAtlasExcluded(heroicImagesBundle))
                {
                    AssetBundleDownloadManager.UnloadAssetBundle(heroicImagesBundle);
                }

                if (!Singleton<DordaTo>.Instance.configuration.assetBundles.IsAtlasExcluded(atlasPortraitBundle))
                {
                    AssetBundleDownloadManager.UnloadAssetBundle(atlasPortraitBundle);
                }
            }
        }

        public void LaunchOnCustomEnter()
        {
            // Nothing happens without a subscriber; otherwise the event fires once per stored
            // action in list order, and the list keeps its entries.
            if (OnCustomEnter != null)
            {
                foreach (FTUEProgressionTweak action in CustomActions)
                {
                    OnCustomEnter(action);
                }
            }

        }
        #endregion
        #region EventHandlers

        private void HandleOnSceneReady()
        {
            if (DordaTo.isReady)
            {
                InitializationCompleted();
            }

            // Queued custom enter actions fire even when DordaTo is not ready and the init above
            // was skipped.
            if (CustomActions.Count > 0)
                LaunchOnCustomEnter();
        }

        void HandleOnDordaToReady()
        {
        }

        void HandleOnEnterWindow(WindowId windowId)
        {
            // The tutorial popup and the missions popup leave map input running. Their exit
            // skips EnableInput as well, so the counter stays balanced.
            if (windowId == WindowId.BoxUpTutorialPopup)
            {
                return;
            }

            if(windowId == WindowId.MissionsPopup)
            {
                return;
            }
           
            // Any other window adds one to the lock count; its exit releases it a frame later
            // through ExitWindowDelayed.
            DisableInput(this);
        }

        void HandleOnExitWindow(WindowId windowId)
        {
            if (windowId == WindowId.BoxUpTutorialPopup || windowId == WindowId.MissionsPopup)
            {
                return;
            }
            StartCoroutine(ExitWindowDelayed());
        }

        IEnumerator ExitWindowDelayed()
        {
            // Input is unlocked on the frame after the window exit rather than during it.
            yield return null;
            EnableInput(this);
        }

        public void DisableInput(object Sender)
        {
            // Example: two windows open give a count of 2; closing one leaves 1 and input stays
            // locked until the second closes.
            inputDisableLock++;
            if (inputDisableLock > 0)
            {
                if (moveCameraBehaviour != null)
                {
                    moveCameraBehaviour.isEnable = false;
                }
                IsInputLock = true;
            }
        }

        public void EnableInput(object Sender)
        {
            // A call with no matching disable takes the count to -1, is clamped back to 0, and
            // still re-enables movement and raises OnInputEnabled.
            inputDisableLock--;
            if (inputDisableLock <= 0)
            {
                inputDisableLock = 0;
                if (moveCameraBehaviour != null)
                {
                    moveCameraBehaviour.isEnable = true;
                }
                IsInputLock = false;

                if (OnInputEnabled != null)
                {
                    OnInputEnabled();
                }
            }
        }

        int forcedPrelevelLevelIndex;
        /// <summary>
        /// Locks input and waits for the path's next line animation to end, then opens the info for
        /// levelIndex.
        /// </summary>
        public void ForceOpenPrelevelAfterPathUpdate(int levelIndex)
        {
            DisableInput(this);
            forcedPrelevelLevelIndex = levelIndex;
            AbstractPathDrawer.OnLineAnimationEnded += PathDrawerOnLineAnimationEnded;
        }

        private void PathDrawerOnLineAnimationEnded()
        {
            // Releases the lock taken in ForceOpenPrelevelAfterPathUpdate, opens the level's info
            // panel, then unhooks so this runs once.
            EnableInput(this);
            AbstractLevelButton button = MapController.Instance.pathDrawer.GetAbstractLevelButtonFromLevelIndex(forcedPrelevelLevelIndex);
            button.OpenButtonLevelInfo();
            AbstractPathDrawer.OnLineAnimationEnded -= PathDrawerOnLineAnimationEnded;
        }

        public void SetCustomEnter(FTUEProgressionTweak action)
        {
            CustomActions.Add(action);
        }

        public static event Action<FTUEProgressionTweak> OnCustomEnter;

        #endregion

        public bool lockAutoMove { get; set; }
        public bool lockMove { get; set; }

        int levelToAutomoving;
        /// <summary>
        /// Opens the info for levelindex when the camera's auto move ends; the handler unhooks on
        /// the first end.
        /// </summary>
        public void MovingToNextLevel(int levelindex)
        {
            MovePathCameraBehaviour.OnAutoMovingEnded += MovePathCameraBehaviour_OnAutoMovingEnded;
            levelToAutomoving = levelindex;
        }

        private void MovePathCameraBehaviour_OnAutoMovingEnded(bool isForced)
        {
            MovePathCameraBehaviour.OnAutoMovingEnded -= MovePathCameraBehaviour_OnAutoMovingEnded;
            // A move reported as forced ends without opening the level info.
            if (!isForced)
            {
                MapController.Instance.pathDrawer.GetAbstractLevelButtonFromLevelIndex(levelToAutomoving).OpenButtonLevelInfo();
            }
        }

        public void AddCustomAction(CustomActionEnterMapListener.CustomActionEnterMap customAction)
        {
            // Duplicates are found with List.Contains, so equality follows the element type's
            // Equals; a duplicate is logged and dropped.
            if (QueuedCustomActions.Contains(customAction))
            {
                Debug.LogWarning("Custom action: " + customAction.custom_action_key + " already in queue. Skipping.");
                return;
            }

            QueuedCustomActions.Add(customAction);
        }

        internal void ClearQueuedCustomActions(List<MapEventData.FlowAction> ContextToClear)
        {
            // Walks backwards so removals do not shift the entries still to be checked; Remove
            // deletes the first equal entry, which is this one when AddCustomAction kept the queue
            // free of duplicates.
            for (var i = QueuedCustomActions.Count - 1; i >= 0; i--)
            {
                var queuedCustomAction = QueuedCustomActions[i];
                if (ContextToClear.Contains(queuedCustomAction.progresionValidation.flowAction))
                {
                    QueuedCustomActions.Remove(queuedCustomAction);
                }
            }
        }
    }
}
