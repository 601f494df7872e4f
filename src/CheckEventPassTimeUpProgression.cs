/*
 * Once the current chapter's pass has expired, resets its event progression and then refreshes the
 * map path status so the drawn path shows the reset.
 */
using System.Collections;
using Core.Json.Levels;
using ElmeNex.Core.Utils;
using ObnoNex.AppManager;
using ObnoNex.Maps;

public class CheckEventPassTimeUpProgression : FlowAction
{
    private EventChapter eventChapter = new EventChapter();

    protected override void Init()
    {
        eventChapter = Singleton<DordaTo>.Instance.eventsController.CurrentEventChapter;
    }

    protected override IEnumerator CheckCondition(System.Action<bool> hasToRun)
    {
        // Runs when the chapter uses a pass that is no longer valid. A won game blocks it; a lost
        // game, or arriving from elsewhere, lets it run. The second clause reduces to "not (came
        // from game and won)".
        hasToRun(eventChapter.eventPass
                 && !eventChapter.IsPassValid(Singleton<DordaTo>.Instance.eventsController.CurrentEventChapterName, UnbiasedTime.Instance.Now())
                 && (!Singleton<MapController>.Instance.cameFromGameBlackBoardCached || (Singleton<MapController>.Instance.cameFromGameBlackBoardCached && !Singleton<MapController>.Instance.isWinBlackboardCached)));
        yield return null;
    }

    protected override void Action()
    {
        Singleton<DordaTo>.Instance.memoryCard.eventProgression.ResetProgressionByPassExpired(Singleton<DordaTo>.Instance.eventsController.CurrentEventChapterName);
        Singleton<MapController>.Instance.pathDrawer.UpdatePathStatus();
        ActionCompleted();
    }
}
