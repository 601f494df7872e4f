/*
 * Moves the map camera toward the next level after the player returns from a won game on their
 * farthest level, unless that level was the chapter's last node. Init caches the level data,
 * CheckCondition decides whether to run, and Action locks input and starts the automatic camera
 * move. The static end-of-move event then unlocks input and completes the action.
 */
using UnityEngine;
using System.Collections;
using ElmeNex.Core.Utils;
using ObnoNex;
using ObnoNex.AppManager;
using ObnoNex.Maps;

public class MoveMap : FlowAction {

    private int nextLevelIndex;
    private int maxLevel;
    private int lastPlayedLevel;
    private ObnoNex.Maps.Bases.Abstract.AbstractLevelButton levelButton;

    protected override void Init()
    {
        nextLevelIndex = Singleton<DordaTo>.Instance.memoryCard.GetProgression.GetNextLevelFromChapter(Singleton<MapController>.Instance.pathDrawer.name);
        maxLevel = Singleton<DordaTo>.Instance.configuration.progression.GetNodeCount(Singleton<MapController>.Instance.pathDrawer.name);

        lastPlayedLevel = Singleton<MapController>.Instance.levelNumberBlackBoardCached;
    }

    protected override IEnumerator CheckCondition(System.Action<bool> hasToRun)
    {
        // Every cached flag must be true, and the level just played must not equal the chapter's
        // node count.
        bool hasToRunFlowAction = Singleton<MapController>.Instance.isFarthestLevelBlackBoardCached && 
            Singleton<MapController>.Instance.cameFromGameBlackBoardCached && 
            Singleton<MapController>.Instance.isWinBlackboardCached && 
            lastPlayedLevel != maxLevel;
        hasToRun(hasToRunFlowAction);
        yield return null;
    }

    protected override void Action()
    {
        // The handler is attached before the move starts, so the end event cannot be missed.
        MovePathCameraBehaviour.OnAutoMovingEnded += OnAutoMovingEnded;
        Singleton<InputManager>.Instance.AddLockContext(InputManagerLockContext.MapFlowAction);
        Singleton<MapController>.Instance.moveCameraBehaviour.StartAutoMove(Singleton<DordaTo>.Instance.configuration.progression.GetNodeDistance(Singleton<MapController>.Instance.pathDrawer.name, nextLevelIndex), 1f);
        // This caps camera travel one step past the next level index, so index 4 gives 5.
        Singleton<MapController>.Instance.moveCameraBehaviour.SetMaxDistance(nextLevelIndex + 1);
    }

    private void OnAutoMovingEnded(bool obj)
    {
        // The event is static, so the handler is detached at once and later camera moves don't
        // re-run this completion.
        MovePathCameraBehaviour.OnAutoMovingEnded -= OnAutoMovingEnded;
        Singleton<InputManager>.Instance.RemoveLockContext(InputManagerLockContext.MapFlowAction);
        ActionCompleted();
    }
}
