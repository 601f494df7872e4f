/*
 * Shows the event keep-playing popup when the current event chapter has a pass that is still valid
 * at the unbiased current time, and completes once that popup is hidden. CheckCondition reads the
 * chapter cached in Init, so Init must run first.
 */
using ElmeNex.Core.Utils;
using UnityEngine;
using SaveGame.Slots;
using ObnoNex.Maps;
using Core.Json.Levels;
using ObnoNex.AppManager;


public class ShowEventKeepPlaying : FlowAction
{
    EventChapter eventChapter = new EventChapter();

    public ShowEventKeepPlaying()
    {
    }

    protected override void Init()
    {
        eventChapter = Singleton<DordaTo>.Instance.eventsController.CurrentEventChapter;
    }

    protected override System.Collections.IEnumerator CheckCondition(System.Action<bool> hasToRun)
    {
        hasToRun.Invoke(
            eventChapter.eventPass &&
            eventChapter.IsPassValid(Singleton<DordaTo>.Instance.eventsController.CurrentEventChapterName, UnbiasedTime.Instance.Now()));
        yield return null;
    }

    protected override void Action()
    {
        Singleton<WindowManager>.Instance.OnWindowHidden += OnWindowHidden;
        Singleton<WindowManager>.Instance.NavigateTo(WindowId.EventKeepPlayingPopup, null, NavigationActionPriority.ExecuteWhenReady);
    }

    private void OnWindowHidden(Window window)
    {
        // Hide events for other windows are ignored, so the handler stays attached until this
        // popup closes.
        if (window.WindowId == WindowId.EventKeepPlayingPopup)
        {
            Singleton<WindowManager>.Instance.OnWindowHidden -= OnWindowHidden;
            ActionCompleted();
        }
    }
}
