/*
 * After a win on the farthest level of the current event chapter, shows the coming-soon popup when
 * progress has reached the end of the current interval but not the end of the event. If a popup is
 * already open, it waits for a ready window manager with no popup. The action completes once the
 * coming-soon popup is shown.
 */
using System.Collections;
using Core.Json.Levels;
using ElmeNex.Core.Utils;
using SaveGame.Slots;
using ObnoNex.AppManager;
using ObnoNex.Maps;

public class ShowEventComingSoon : FlowAction
{
    private string currentChapter;
    private EventChapter eventChapter = new EventChapter();
    /// <summary>
    /// Init replaces both defaults. The chapter is looked up by name in level data and cast, so it
    /// is null for a chapter that is not an event chapter.
    /// </summary>
    private EventProgressionSlot eventProgressionSlot = new EventProgressionSlot();

    protected override void Init()
    {
        currentChapter = Singleton<DordaTo>.Instance.eventsController.CurrentEventChapterName;
        eventChapter = Core.Json.Levels.LevelDataController.GetAbstractChapter(currentChapter) as EventChapter;
        eventProgressionSlot = Singleton<DordaTo>.Instance.memoryCard.eventProgression.GetEventProgression(currentChapter);
    }

    protected override IEnumerator CheckCondition(System.Action<bool> hasToRun)
    {
        hasToRun(Singleton<ObnoNex.Maps.MapController>.Instance.isFarthestLevelBlackBoardCached
                 && Singleton<ObnoNex.Maps.MapController>.Instance.cameFromGameBlackBoardCached
                 && Singleton<ObnoNex.Maps.MapController>.Instance.isWinBlackboardCached
                 && !eventChapter.HasReachedEventEnd(eventProgressionSlot.farthestLevelFinished, currentChapter)
                 && eventChapter.HasReachedIntervalEnd(eventProgressionSlot.farthestLevelFinished, currentChapter));
        yield return null;
    }

    protected override void Action()
    {
        if (Singleton<WindowManager>.Instance.CurrentPopup == null)
        {
            ShowEventComingSoonPopup();
        }
        else
        {
            // Waiting for a state change keeps the popup from stacking on an open one; the handler
            // unsubscribes itself before showing.
            WindowManager.Instance.OnStateChanged += WindowManagerStateChanged;
        }
    }

    void WindowManagerStateChanged(bool ready)
    {
        if (ready && Singleton<WindowManager>.Instance.CurrentPopup == null)
        {
            WindowManager.Instance.OnStateChanged -= WindowManagerStateChanged;
            ShowEventComingSoonPopup();
        }
    }

    void OnWindowShown(Window window)
    {
        if (window.WindowId == WindowId.EventComingSoonPopup)
        {
            WindowManager.Instance.OnWindowShown -= OnWindowShown;
            ActionCompleted();
        }
    }

    private void ShowEventComingSoonPopup()
    {
        WindowManager.Instance.OnWindowShown += OnWindowShown;
        WindowManager.Instance.NavigateTo(WindowId.EventComingSoonPopup);
    }
}
