/*
 * When the current event chapter uses a pass, no purchase is required, the pass is not valid now,
 * and the map was not reached from a game, the pass is bought at the current unbiased time and the
 * action completes right away.
 */
using System.Collections;
using Core.Json.Levels;
using ElmeNex.Core.Utils;
using ObnoNex.AppManager;

public class AutoPurchaseEventPass : FlowAction
{
    /// <summary>
    /// Init replaces this with the current event chapter; the default instance only gives the field
    /// a value before Init runs.
    /// </summary>
    private EventChapter eventChapter = new EventChapter();

    protected override void Init()
    {
        eventChapter = Singleton<DordaTo>.Instance.eventsController.CurrentEventChapter;
    }

    protected override IEnumerator CheckCondition(System.Action<bool> hasToRun)
    {
        hasToRun(eventChapter.eventPass
                 && !eventChapter.HasToPurchasePass(Singleton<DordaTo>.Instance.eventsController.CurrentEventChapterName)
                 && !eventChapter.IsPassValid(Singleton<DordaTo>.Instance.eventsController.CurrentEventChapterName, UnbiasedTime.Instance.Now())
                 && !Singleton<ObnoNex.Maps.MapController>.Instance.cameFromGameBlackBoardCached);
        yield return null;
    }

    protected override void Action()
    {
        eventChapter.PurchaseEventPass(Singleton<DordaTo>.Instance.eventsController.CurrentEventChapterName, UnbiasedTime.Instance.Now());
        ActionCompleted();
    }
}
