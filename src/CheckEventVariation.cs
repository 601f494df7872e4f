/*
 * Detects that the current event chapter's configured variation is newer than the one in saved
 * progression. It then resets progression to the new variation and redraws the path.
 */
using System.Collections;
using ElmeNex.Core.Utils;
using ObnoNex.AppManager;
using ObnoNex.Maps;

public class CheckEventVariation : FlowAction
{
    protected override void Init()
    {
    }

    protected override IEnumerator CheckCondition(System.Action<bool> hasToRun)
    {
        // Skipped when returning from a game. Only a strictly greater configured variation
        // triggers a reset: configured 3 against saved 2 runs, and 2 against 2 does not.
        hasToRun(Singleton<DordaTo>.Instance.eventsController.InEvent
                 && !Singleton<MapController>.Instance.cameFromGameBlackBoardCached
                 && Singleton<DordaTo>.Instance.eventsController.CurrentEventChapter.variation > Singleton<DordaTo>.Instance.memoryCard.eventProgression.GetVariation(Singleton<DordaTo>.Instance.eventsController.CurrentEventChapterName));
        yield return null;
    }

    protected override void Action()
    {
        Singleton<DordaTo>.Instance.memoryCard.eventProgression.ResetEventProgressionToNewVariation(Singleton<DordaTo>.Instance.eventsController.CurrentEventChapterName);
        Singleton<MapController>.Instance.pathDrawer.UpdatePathStatus(true);
        ActionCompleted();
    }
}
