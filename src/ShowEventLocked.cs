/*
 * Shows the event locked popup on a map entry that does not come from a game, when the chapter has
 * a pass that is no longer valid at the unbiased current time. Unlike the other popup steps here,
 * it completes when the popup is shown rather than hidden, so the flow continues while the popup
 * stays open.
 */
using ElmeNex.Core.Utils;
using UnityEngine;
using SaveGame.Slots;
using ObnoNex.Maps;
using Core.Json.Levels;
using ObnoNex.AppManager;

public class ShowEventLocked : FlowAction
{
    private WindowId eventLockedPopup = WindowId.EventLockedPopup;
    EventChapter eventChapter = new EventChapter();

    public ShowEventLocked() 
    {
    }

    protected override void Init()
    {
        eventChapter = Singleton<DordaTo>.Instance.eventsController.CurrentEventChapter;
    }

    protected override System.Collections.IEnumerator CheckCondition(System.Action<bool> hasToRun)
    {
        hasToRun.Invoke(
            !Singleton<MapController>.Instance.cameFromGameBlackBoardCached &&
            eventChapter.eventPass &&
            !eventChapter.IsPassValid(Singleton<DordaTo>.Instance.eventsController.CurrentEventChapterName, UnbiasedTime.Instance.Now()));
        yield return null;
    }

    protected override void Action()
    {
        Singleton<WindowManager>.Instance.OnWindowShown += OnWindowShown;
        Singleton<WindowManager>.Instance.NavigateTo(eventLockedPopup, null, NavigationActionPriority.ExecuteWhenReady);
    }

    private void OnWindowShown(Window window)
    {
        // Shown events for other windows leave the handler attached.
        if (window.WindowId == eventLockedPopup)
        {
            Singleton<WindowManager>.Instance.OnWindowShown -= OnWindowShown;
            ActionCompleted();
        }
    }
}
