/*
 * Shows the event rules popup when the map is entered from outside a game and the next level index
 * in the current path's chapter is 0. It completes once the popup is hidden. The index is read in
 * Init, so CheckCondition depends on Init having run.
 */
using ElmeNex.Core.Utils;
using Core.Json.Levels;

using ObnoNex.Maps;
using ObnoNex.AppManager;
using UnityEngine;

public class ShowEventRules : FlowAction
{
    int nextLevelIndex;
    public ShowEventRules()
    { }

    protected override void Init()
    {
        nextLevelIndex = Singleton<DordaTo>.Instance.memoryCard.GetProgression.GetNextLevelFromChapter(Singleton<MapController>.Instance.pathDrawer.name);
    }

    protected override System.Collections.IEnumerator CheckCondition(System.Action<bool> hasToRun)
    {
        hasToRun.Invoke(
            !Singleton<MapController>.Instance.cameFromGameBlackBoardCached && 
            nextLevelIndex == 0);
        yield return null;
    }

    protected override void Action()
    {
        Singleton<WindowManager>.Instance.OnWindowHidden += OnWindowHidden;
        Singleton<WindowManager>.Instance.NavigateTo(WindowId.EventRulesPopup, null, NavigationActionPriority.ExecuteWhenReady);
    }

    private void OnWindowHidden(Window window)
    {
        // Only the rules popup hiding detaches the handler and completes the step.
        if (window.WindowId == WindowId.EventRulesPopup)
        {
            Singleton<WindowManager>.Instance.OnWindowHidden -= OnWindowHidden;
            ActionCompleted();
        }
    }
}
