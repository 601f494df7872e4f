/*
 * Plays the path-line animation on the map after a win on the farthest level, and keeps map input
 * locked until the drawer reports that the animation has ended. Init caches three values: whether
 * the next level is heroic, the node count of the current path and the last played level.
 * CheckCondition combines these with blackboard flags from MapController, so Init must run before
 * it. Action subscribes to the static end event, adds the input lock and starts the animation, and
 * the handler undoes both before completing.
 */
using ElmeNex.Core.Utils;
using UnityEngine;
using SaveGame.Areas;
using ObnoNex.Maps;
using ObnoNex.Maps.Bases.Abstract;
using ObnoNex.AppManager;

public class AnimatePathDrawer : FlowAction
{
    private int maxLevel;
    private int lastPlayedLevel;
    private bool nextLevelIsHeroic;
    AbstractLevelButton levelButton;

    public AnimatePathDrawer()
    {
    }

    protected override void Init()
    {
        PlanetProgression planetProgression = Singleton<DordaTo>.Instance.memoryCard.GetProgression as PlanetProgression;
        // The cast yields null when the progression is not a PlanetProgression. In that case
        // nextLevelIsHeroic keeps its previous value, which is false on a new instance.
        if (planetProgression != null)
        {
            nextLevelIsHeroic = planetProgression.IsNextLevelHeroic(Singleton<MapController>.Instance.pathDrawer.name);
        }

        maxLevel = Singleton<DordaTo>.Instance.configuration.progression.GetNodeCount(Singleton<MapController>.Instance.pathDrawer.name);
        lastPlayedLevel = Singleton<MapController>.Instance.levelNumberBlackBoardCached;
    }

    protected override System.Collections.IEnumerator CheckCondition(System.Action<bool> hasToRun)
    {
        // Every flag must hold. The last one blocks the final node: with 10 nodes, finishing level
        // 10 gives false.
        hasToRun.Invoke(
           Singleton<MapController>.Instance.isFarthestLevelBlackBoardCached &&
           Singleton<MapController>.Instance.cameFromGameBlackBoardCached &&
           Singleton<MapController>.Instance.isWinBlackboardCached &&
           !nextLevelIsHeroic &&
           lastPlayedLevel != maxLevel);
        yield return null;
    }

    protected override void Action()
    {
        // Subscribing before the animation starts means an end event raised while it starts is
        // still caught.
        AbstractPathDrawer.OnLineAnimationEnded += PathDrawerOnLineAnimationEnded;
        Singleton<InputManager>.Instance.AddLockContext(InputManagerLockContext.MapFlowAction);
        Singleton<MapController>.Instance.pathDrawer.StartPathLineAnimation();
    }

    void PathDrawerOnLineAnimationEnded()
    {
        // The event is static, so the handler must be detached here; otherwise later line
        // animations would complete this action again.
        AbstractPathDrawer.OnLineAnimationEnded -= PathDrawerOnLineAnimationEnded;
        Singleton<InputManager>.Instance.RemoveLockContext(InputManagerLockContext.MapFlowAction);
        ActionCompleted();
    }
}
