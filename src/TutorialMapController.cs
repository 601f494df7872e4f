/*
 * Singleton that freezes and releases the world map around tutorial steps and runs map tutorial
 * launchers during the map flow. After InitComponent subscribes to tutorials-manager and camera
 * events, each tutorial item about to play locks map input, disables all level nodes and locks the
 * UI event system. Each stopped item reverses that. Launchers register themselves; the first
 * registration into an empty list inserts a tutorial action into the map flow manager, and
 * ExecuteMapTutorials later fires and clears the queued launchers. GoToNode auto-moves the camera
 * to a level node and raises OnCameraMovementEnded when that move finishes.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using ElmeNex.Core.Utils;
using ObnoNex.blackBoard;
using ObnoNex.DroidBay;
using ObnoNex.Maps;
using ObnoNex.Maps.Bases.Abstract;
using ObnoNex.PowerUps.Abstract;

public class TutorialMapController : Singleton<TutorialMapController>
{
    public delegate void OnCameraMovementEndedDelegate();
    /// <summary>
    /// Raised only when a camera move started by GoToNode ends.
    /// </summary>
    public event OnCameraMovementEndedDelegate OnCameraMovementEnded;

    /// <summary>
    /// Invoked from HandleOnMapFlowPreChecks after the launcher list has been emptied.
    /// </summary>
    public static Action OnActivateMapTutorial;

    private List<AbstractMapTutorialLauncher> mapLaunchers = new List<AbstractMapTutorialLauncher>();
    /// <summary>
    /// Set by GoToNode so HandleOnAutoMovingEnded reacts only to camera moves this class started.
    /// </summary>
    private bool isGoingToNode;
    /// <summary>
    /// These lock flags make each lock/unlock pair idempotent: repeated locks call DisableInput or
    /// LockEventSystem once, and an unlock without a lock does nothing. A flag changes even when
    /// the target singleton is missing.
    /// </summary>
    private bool mapInputLocked;
    private bool eventSystemLocked;


    public bool HasMapLaunchersToThrow { get { return mapLaunchers.Count > 0; } }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        MovePathCameraBehaviour.OnAutoMovingEnded -= HandleOnAutoMovingEnded;
        TutorialsManager.OnBeforePlayTutorialItem -= HandleOnBeforePlayTutorialItem;
        TutorialsManager.OnStopTutorialItem -= HandleOnStopTutorialItem;
        // Releases the UI event system if this object still holds the lock, so destroying the
        // controller mid-tutorial does not leave UI input locked.
        UnlockInputUI();
    }

    public void InitComponent()
    {
        MovePathCameraBehaviour.OnAutoMovingEnded += HandleOnAutoMovingEnded;
        TutorialsManager.OnBeforePlayTutorialItem += HandleOnBeforePlayTutorialItem;
        TutorialsManager.OnStopTutorialItem += HandleOnStopTutorialItem;
    }

    public void LockMap()
    {
        LockInputMap();
        ApplyAllNodesActivation(false);
        LockInputUI();
    }

    /// <summary>
    /// Passing false re-enables nodes and UI but leaves map input locked.
    /// </summary>
    public void UnlockMap(bool unlockInputMap = true)
    {
        ApplyAllNodesActivation(true);
        if (unlockInputMap) UnlockInputMap();
        UnlockInputUI();
    }

    public void LockNode(int levelIndex)
    {
        ApplyNodeActivation(levelIndex, false);
    }

    public void UnlockNode(int levelIndex)
    {
        ApplyNodeActivation(levelIndex, true);
    }

    public void LockCamera(bool mantainCameraLocked = false)
    {
        MapController.Instance.moveCameraBehaviour.isEnable = false;
    }

    public void UnlockCamera()
    {
        MapController.Instance.moveCameraBehaviour.isEnable = true;
    }

    public void LockInputMap()
    {
        if (mapInputLocked) return;
        mapInputLocked = true;

        if (!MapController.IsInstanceValid) return;
        // This object is passed as the requester, matching the EnableInput call in UnlockInputMap.
        MapController.Instance.DisableInput(this);
    }

    public void UnlockInputMap()
    {
        if (!mapInputLocked) return;
        mapInputLocked = false;

        if (!MapController.IsInstanceValid) return;
        MapController.Instance.EnableInput(this);
    }

    public void GoToNode(int nodeLevelIndex, float time = 1f)
    {
        // A negative index or a missing DroidBayFSM makes the call a no-op and leaves
        // isGoingToNode unchanged.
        if (nodeLevelIndex < 0) return;
        if (!DroidBayFSM.IsInstanceValid) return;

        // The path drawer's object name selects the configured distance for this node; that
        // distance is then passed with the duration to StartAutoMove.
        string star = MapController.Instance.pathDrawer.name;
        float distance = ObnoNex.AppManager.DordaTo.Instance.configuration.progression.GetNodeDistance(star, nodeLevelIndex);
        MapController.Instance.moveCameraBehaviour.StartAutoMove(distance, time);
        // Lets the matching OnAutoMovingEnded raise OnCameraMovementEnded and unlock map input.
        isGoingToNode = true;
    }

    public void ExecuteMapTutorials()
    {
        if (HasMapLaunchersToThrow)
        {
            AbstractMapTutorialLauncher mapLauncher;
            for (int i = 0; i < mapLaunchers.Count; i++)
            {
                mapLauncher = mapLaunchers[i];
                // Null entries are skipped, for example launchers destroyed while queued.
                if (mapLauncher == null) continue;
                mapLauncher.ThrowLauncher();
            }
            // Cleared after firing, so each queued launcher fires once; the next registration into
            // the empty list inserts a new flow action.
            mapLaunchers.Clear();
        }
    }

    private void ApplyAllNodesActivation(bool activation)
    {
        if (!MapController.IsInstanceValid) return;
        // Node indexes run from 0 to LevelCount-1; with 5 levels, indexes 0 through 4 are toggled.
        int mapNodes = MapController.Instance.pathDrawer.LevelCount;
        for (int i = 0; i < mapNodes; ++i)
        {
            ApplyNodeActivation(i, activation);
        }
    }

    private void ApplyNodeActivation(int levelNodeIndex, bool activation)
    {
        if (!MapController.IsInstanceValid) return;
        AbstractLevelButton nodeToLock = MapController.Instance.pathDrawer.GetAbstractLevelButtonFromLevelIndex(levelNodeIndex);
        // Indexes with no level button are ignored.
        if (nodeToLock != null)
        {
            if (activation) nodeToLock.Enable();
            else nodeToLock.Disable();
        }
    }

    private void LockInputUI()
    {
        if (eventSystemLocked) return;
        eventSystemLocked = true;

        if (!BlackBoard.IsInstanceValid) return;
        BlackBoard.Instance.LockEventSystem();
    }

    private void UnlockInputUI()
    {
        if (!eventSystemLocked) return;
        eventSystemLocked = false;

        if (!BlackBoard.IsInstanceValid) return;
        BlackBoard.Instance.UnlockEventSystem();
    }

    public void RegisterMapLauncher(AbstractMapTutorialLauncher mapLauncher, FlowActionType initActionType, FlowActionType endActionType)
    {
        // The flow action is inserted only when the list is empty. Launchers registered before
        // ExecuteMapTutorials share one action, and their own init and end types are not used.
        if (this.mapLaunchers.Count == 0)
        {
            MapController.Instance.flowManager.InsertAction(MapController.Instance.tutorialActionPrefab, GetActionType(initActionType),
                                                            new FlowActionConfiguration(GetActionType(endActionType), null, null), true, true);
        }
        // Duplicate registrations are ignored, so a launcher fires at most once per
        // ExecuteMapTutorials.
        if (!mapLaunchers.Contains(mapLauncher)) this.mapLaunchers.Add(mapLauncher);
    }

    public void UnregisterMapLauncher(AbstractMapTutorialLauncher mapLauncher)
    {
        if (mapLaunchers.Contains(mapLauncher)) mapLaunchers.Remove(mapLauncher);
    }

    private Type GetActionType(FlowActionType flowActionType)
    {
        // Any value not listed below maps to null.
        Type actionType = null;
        switch (flowActionType)
        {
            case FlowActionType.LASTPLAYEDLEVELBUTTON:
                actionType = typeof(UpdateLastPlayedLevelButton);
                break;
            case FlowActionType.SHOW_REWARDS:
                actionType = typeof(ShowRewards);
                break;
            case FlowActionType.SHOW_RATE:
                actionType = typeof(ShowRate);
                break;
            case FlowActionType.UNLOCKNEXTLEVELBUTTON:
                actionType = typeof(UnlockNextLevelButton);
                break;
            case FlowActionType.ANIMATEPATHDRAWER:
                actionType = typeof(AnimatePathDrawer);
                break;
            case FlowActionType.MOVEMAP:
                actionType = typeof(MoveMap);
                break;
            case FlowActionType.MAPANIMATION:
                actionType = typeof(MapAnimation);
                break;
            case FlowActionType.SHOWMISSIONS:
                actionType = typeof(ShowMissions);
                break;
            case FlowActionType.SHOWCOMINGSOON:
                actionType = typeof(ShowComingSoon);
                break;
            case FlowActionType.SHOWNEXTPLANET:
                actionType = typeof(ShowNextPlanet);
                break;
            case FlowActionType.SHOWNEXTLEVEINFO:
                actionType = typeof(ShowNextLevelInfo);
                break;
            case FlowActionType.ENDPOINT:
                actionType = typeof(EndPoint);
                break;
            default:
                break;
        }
        return actionType;
    }

    private void HandleOnAutoMovingEnded(bool isForced)
    {
        if (!isGoingToNode) return;

        if (OnCameraMovementEnded != null) OnCameraMovementEnded();
        isGoingToNode = false;
        // Releases map input once the requested move ends; does nothing if map input was not
        // locked.
        UnlockInputMap();
    }

    private void HandleOnBeforePlayTutorialItem(AbstractTutorialItem tutorialItem)
    {
        // Every tutorial item about to play locks the map, whatever its kind.
        LockMap();
    }

    private void HandleOnStopTutorialItem(AbstractTutorialItem tutorialItem)
    {
        UnlockMap(true);
    }

    public void HandleOnMapFlowPreChecks()
    {
        // Drops launchers from an earlier flow before notifying OnActivateMapTutorial listeners,
        // so only launchers registered from here on run, and the next registration inserts the
        // flow action again.
        mapLaunchers.Clear();
        if (OnActivateMapTutorial != null) OnActivateMapTutorial();
    }
}
