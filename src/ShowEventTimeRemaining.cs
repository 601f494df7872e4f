using ElmeNex.Core.Utils;
using Core.Json.Levels;
using ObnoNex.Maps;
using ObnoNex.AppManager;

public class ShowEventTimeRemaining : FlowAction
{
    /// <summary>
    /// Both the navigation target and the hide filter use this field, so changing it keeps them
    /// matched.
    /// </summary>
    private WindowId windowToShow = WindowId.EventTimeRemainingPopup;

    EventChapter eventChapter = new EventChapter();
    public ShowEventTimeRemaining()
    { }

    protected override void Init()
    {
        eventChapter = Singleton<DordaTo>.Instance.eventsController.CurrentEventChapter;
    }

    protected override System.Collections.IEnumerator CheckCondition(System.Action<bool> hasToRun)
    {
        // Together with ShowEventLocked, this splits map entries from outside a game where the
        // chapter has a pass: a valid pass shows this popup, and an expired one shows the locked
        // popup.
        hasToRun.Invoke(
            !Singleton<MapController>.Instance.cameFromGameBlackBoardCached &&
            eventChapter.eventPass &&
            eventChapter.IsPassValid(Singleton<DordaTo>.Instance.eventsController.CurrentEventChapterName, UnbiasedTime.Instance.Now()));
        yield return null;
    }

    protected override void Action()
    {
        Singleton<WindowManager>.Instance.OnWindowHidden += OnWindowHidden;
        Singleton<WindowManager>.Instance.NavigateTo(windowToShow, null, NavigationActionPriority.ExecuteWhenReady);
    }

    private void OnWindowHidden(Window window)
    {
        // Hide events for other windows are ignored and keep the handler attached.
        if (window.WindowId == windowToShow)
        {
            Singleton<WindowManager>.Instance.OnWindowHidden -= OnWindowHidden;
            ActionCompleted();
        }
    }
}
