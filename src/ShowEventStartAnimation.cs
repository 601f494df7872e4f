/*
 * Plays the queued custom actions tagged EventStart and waits for all of them to report back
 * before completing, with map input locked under MapFlowAction meanwhile. Init selects the
 * entries. Action lists every key before invoking any event, so a completion raised synchronously
 * finds its key already listed. When no keys remain, the handler is detached, EventStart entries
 * are cleared from the queue, the lock is lifted and the step completes.
 */
using ElmeNex.Core.Utils;
using UnityEngine;
using System.Collections.Generic;
using ObnoNex.Maps;
using ObnoNex.AppManager;

public class ShowEventStartAnimation : FlowAction
{
    private List<string> animationsPlaying = new List<string>();
    private List<CustomActionEnterMapListener.CustomActionEnterMap> animationsToPlay = new List<CustomActionEnterMapListener.CustomActionEnterMap>();

    public ShowEventStartAnimation() { }

    protected override void Init()
    {
        animationsPlaying.Clear();
        animationsToPlay.Clear();
        foreach (CustomActionEnterMapListener.CustomActionEnterMap action in Singleton<MapController>.Instance.QueuedCustomActions)
        {
            if (action.progresionValidation.flowAction == MapEventData.FlowAction.EventStart)
            {
                animationsToPlay.Add(action);
            }
        }
    }

    protected override System.Collections.IEnumerator CheckCondition(System.Action<bool> hasToRun)
    {
        // The step is skipped when no EventStart entry is queued, so the input lock is never taken
        // with nothing to wait for.
        hasToRun.Invoke(animationsToPlay.Count != 0);
        yield return null;
    }

    protected override void Action()
    {
        CustomActionEnterMapListener.OnActionCompleted += OnCustomActionCompleted;
        Singleton<InputManager>.Instance.AddLockContext(InputManagerLockContext.MapFlowAction);
        foreach (CustomActionEnterMapListener.CustomActionEnterMap unityEvents in animationsToPlay)
        {
            animationsPlaying.Add(unityEvents.custom_action_key);
        }
        foreach (CustomActionEnterMapListener.CustomActionEnterMap unityEvents in animationsToPlay)
        {
            unityEvents.unityEvent.Invoke();
        }
    }

    void OnCustomActionCompleted(string s)
    {
        // Remove drops one occurrence per call, so a key queued twice needs two completions.
        // Unknown keys change nothing but still run the count check.
        animationsPlaying.Remove(s);
        CheckEndCondition();
    }

    private void CheckEndCondition()
    {
        if (animationsPlaying.Count == 0)
        {
            CustomActionEnterMapListener.OnActionCompleted -= OnCustomActionCompleted;
            Singleton<MapController>.Instance.ClearQueuedCustomActions(new List<MapEventData.FlowAction>() { MapEventData.FlowAction.EventStart });
            Singleton<InputManager>.Instance.RemoveLockContext(InputManagerLockContext.MapFlowAction);
            ActionCompleted();
        }
    }
}
