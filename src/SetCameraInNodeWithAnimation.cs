/*
 * Auto-moves the map camera to a chosen level node and completes when the camera movement reports
 * it has ended. Init caches the next level of the chapter named after the path drawer, and Action
 * chooses between that and the level just played.
 */
using System.Collections;
using Core.Json.Levels;
using ElmeNex.Core.Utils;
using ObnoNex.AppManager;
using ObnoNex.blackBoard;
using ObnoNex.Maps;
using ObnoNex.Maps.Bases.Abstract;

public class SetCameraInNodeWithAnimation : FlowAction
{
    public int movingSpeed = 3;
    private int nextLevelIndex;

    protected override void Init()
    {
        nextLevelIndex = Singleton<DordaTo>.Instance.memoryCard.GetProgression.GetNextLevelFromChapter(Singleton<MapController>.Instance.pathDrawer.name);
    }

    protected override IEnumerator CheckCondition(System.Action<bool> hasToRun)
    {
        hasToRun(true);
        yield return null;
    }

    protected override void Action()
    {
        MovePathCameraBehaviour.OnAutoMovingEnded += OnAutomovingEnded;

        int lvl = 0;

        // After a won game, or any game outside an event, the camera targets the played level
        // minus one: level 7 gives node 6. After a lost event game, or when not returning from a
        // game, it targets the cached next level.
        if (Singleton<MapController>.Instance.cameFromGameBlackBoardCached)
        {
            // Check if we are at event and we have failed the level to render the map at this level
            if (Singleton<DordaTo>.Instance.eventsController.InEvent && !Singleton<MapController>.Instance.isWinBlackboardCached)
            {
                lvl = nextLevelIndex;
            }
            else
            {
                lvl = Singleton<MapController>.Instance.levelNumberBlackBoardCached - 1;
            }
        }
        else
        {
            lvl = nextLevelIndex;
        }

        Singleton<MapController>.Instance.moveCameraBehaviour.StartAutoMoveTween(lvl, movingSpeed, true);
    }

    void OnAutomovingEnded(bool b)
    {
        MovePathCameraBehaviour.OnAutoMovingEnded -= OnAutomovingEnded;
        ActionCompleted();
    }
}
