/*
 * Runs once the current event is completed or its pass has expired. It waits until no popup is
 * open, resets the voice-over flags and event progression, and auto-moves the camera to level 0.
 * When the movement ends it turns the path drawer back on, and only that callback completes the
 * action.
 */
using System.Collections;
using DG.Tweening;
using ElmeNex.Core.Utils;
using ObnoNex.AppManager;
using ObnoNex.Maps;
using UnityEngine;

public class ResetEvent : FlowAction
{
    public int movingSpeed = 6;

    private VOAudioController voController = null;

    protected override void Init()
    {
        voController = GameObject.FindObjectOfType<VOAudioController>();
    }

    protected override IEnumerator CheckCondition(System.Action<bool> hasToRun)
    {
        hasToRun(Singleton<DordaTo>.Instance.eventsController.EventCompleted
          || (Singleton<DordaTo>.Instance.eventsController.CurrentEventChapter.eventPass
              && !Singleton<DordaTo>.Instance.eventsController.CurrentEventChapter.IsPassValid(Singleton<DordaTo>.Instance.eventsController.CurrentEventChapterName, UnbiasedTime.Instance.Now())));
        yield return null;
    }

    protected override void Action()
    {
        StartCoroutine(WaitForNoRewards());
    }

    IEnumerator WaitForNoRewards()
    {
        // Waiting for a ready window manager with no current popup lets pending reward popups
        // close before progress is reset.
        yield return new WaitUntil(() => { return Singleton<WindowManager>.Instance.IsReady && Singleton<WindowManager>.Instance.CurrentPopup == null; });

        //set VO bools in false, to be ready for the next chapter
        voController.ResetVOAudios();

        Singleton<DordaTo>.Instance.eventsController.ResetEventProgressionToEventComplete();
        // Subscribing before the tween starts means an end notification raised at once is still
        // caught.
        MovePathCameraBehaviour.OnAutoMovingEnded += OnAutomovingEnded;
        Singleton<MapController>.Instance.moveCameraBehaviour.StartAutoMoveTween(0, movingSpeed, true);
    }

    void OnAutomovingEnded(bool obj)
    {
        MovePathCameraBehaviour.OnAutoMovingEnded -= OnAutomovingEnded;
        Singleton<MapController>.Instance.pathDrawer.SetPathDrawerActive(true);
        ActionCompleted();
    }
}
