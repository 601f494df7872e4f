/*
 * Shows the pass time-up popup when the current chapter has a pass that is no longer valid and the
 * event slot's farthestLevelFinished is -1, then completes once that popup is hidden. Init caches
 * the chapter and the event progression slot, looked up by the chapter name and a fixed string.
 * CheckCondition reads both cached values, so Init must run first.
 */
using ElmeNex.Core.Utils;
using UnityEngine;
using SaveGame.Slots;
using ObnoNex.Maps;
using Core.Json.Levels;
using ObnoNex.AppManager;

public class ShowEventPassTimeUp : FlowAction
{
    private WindowId eventPassTimeUpPopup = WindowId.EventPassTimeUpPopup;
    EventChapter eventChapter = new EventChapter();
    EventProgressionSlot eventProgressionSlot = new EventProgressionSlot();

    public ShowEventPassTimeUp() 
    {
    }

    protected override void Init()
    {
        eventChapter = Singleton<DordaTo>.Instance.eventsController.CurrentEventChapter;
        eventProgressionSlot = Singleton<DordaTo>.Instance.memoryCard.eventProgression.GetEventProgression(Singleton<DordaTo>.Instance.eventsController.CurrentEventChapterName, "coreMemories");
    }

    protected override System.Collections.IEnumerator CheckCondition(System.Action<bool> hasToRun)
    {
        // All three conditions are required; an expired pass with farthestLevelFinished of 0 or
        // more gives false.
        hasToRun.Invoke(
            eventChapter.eventPass &&
            !eventChapter.IsPassValid(Singleton<DordaTo>.Instance.eventsController.CurrentEventChapterName, UnbiasedTime.Instance.Now()) &&
            eventProgressionSlot.farthestLevelFinished == -1);
        yield return null;
    }

    protected override void Action()
    {
        Singleton<WindowManager>.Instance.OnWindowHidden += OnWindowHidden;
        Singleton<WindowManager>.Instance.NavigateTo(eventPassTimeUpPopup, null, NavigationActionPriority.ExecuteWhenReady);
    }

    private void OnWindowHidden(Window window)
    {
        if (window.WindowId == eventPassTimeUpPopup)
        {
            Singleton<WindowManager>.Instance.OnWindowHidden -= OnWindowHidden;
            ActionCompleted();
        }
    }
}
