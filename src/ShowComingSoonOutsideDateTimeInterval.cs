/*
 * Shows a coming-soon popup when the current event is outside all its active date ranges, unless
 * it uses a pass that is still valid. Init picks the popup: the regular one if now falls inside
 * the whole event date range, otherwise the after variant. The action completes once that popup
 * has been shown.
 */
using System.Collections;
using Core.Json.Levels;
using ElmeNex.Core.Utils;
using ObnoNex.AppManager;

public class ShowComingSoonOutsideDateTimeInterval : FlowAction
{
    WindowId windowToShow;
    private EventChapter eventChapter = new EventChapter();

    protected override void Init()
    {
        eventChapter = Singleton<DordaTo>.Instance.eventsController.CurrentEventChapter;
        windowToShow = Singleton<DordaTo>.Instance.eventsController.CurrentEventChapter.IsInWholeEventDateRange(UnbiasedTime.Instance.Now())
            ? WindowId.EventComingSoonPopup
            : WindowId.EventComingSoonAfterPopup;
    }

    protected override IEnumerator CheckCondition(System.Action<bool> hasToRun)
    {
        // Without a pass only the date ranges decide; with a valid pass the popup is never shown.
        if ( !eventChapter.eventPass )
        {
            hasToRun(!Singleton<DordaTo>.Instance.eventsController.CurrentEventChapter.IsInAnyActiveEventDateRange(UnbiasedTime.Instance.Now()));
        }
        else
        {
            if ( !eventChapter.IsPassValid(Singleton<DordaTo>.Instance.eventsController.CurrentEventChapterName, UnbiasedTime.Instance.Now()) )
                hasToRun(!Singleton<DordaTo>.Instance.eventsController.CurrentEventChapter.IsInAnyActiveEventDateRange(UnbiasedTime.Instance.Now()));
            else
                hasToRun(false);
        }

        yield return null;
    }

    protected override void Action()
    {
        WindowManager.Instance.OnWindowShown += OnWindowShown;

        if (windowToShow == WindowId.EventComingSoonPopup)
        {
            // Only the regular popup gets a configuration, holding a single true parameter.
            WindowManager.Instance.NavigateTo(windowToShow, new WindowViewConfiguration(new System.Collections.Generic.List<object>() { true }));
        }
        else
        {
            WindowManager.Instance.NavigateTo(windowToShow);
        }
        
    }

    void OnWindowShown(Window window)
    {
        if (window.WindowId == windowToShow)
        {
            WindowManager.Instance.OnWindowShown -= OnWindowShown;
            ActionCompleted();
        }
    }
}
