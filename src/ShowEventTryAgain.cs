/*
 * Shows the event try-again popup after returning from a lost game and completes once it is
 * hidden.
 */
using ElmeNex.Core.Utils;
using UnityEngine;
using SaveGame.Slots;
using ObnoNex.Maps;
using Core.Json.Levels;
using ObnoNex.AppManager;


public class ShowEventTryAgain : FlowAction
{
    public ShowEventTryAgain() { }

    protected override void Init()
    { }

    protected override System.Collections.IEnumerator CheckCondition(System.Action<bool> hasToRun)
    {
        // Requires cameFromGame to be true and win to be false, so a win or a map entry from
        // outside a game gives false. Only blackboard flags are read, so Init has nothing to
        // cache.
        hasToRun.Invoke(
            Singleton<MapController>.Instance.cameFromGameBlackBoardCached &&
            !Singleton<MapController>.Instance.isWinBlackboardCached);
            yield return null;
    }

    protected override void Action()
    {
        Singleton<WindowManager>.Instance.OnWindowHidden += OnWindowHidden;
        Singleton<WindowManager>.Instance.NavigateTo(WindowId.EventTryAgainPopup, null, NavigationActionPriority.ExecuteWhenReady);
    }

    private void OnWindowHidden(Window window)
    {
        if (window.WindowId == WindowId.EventTryAgainPopup)
        {
            Singleton<WindowManager>.Instance.OnWindowHidden -= OnWindowHidden;
            ActionCompleted();
        }
    }
}
