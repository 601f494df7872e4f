/*
 * Plays the queued custom actions tagged EventStartSlow and holds the flow until each has reported
 * completion by key, keeping map input locked under MapFlowAction meanwhile. Action fills
 * animationsPlaying with every key before invoking any event, so synchronous completions are
 * counted. When the list is empty, the handler is detached, only EventStartSlow entries are
 * cleared from MapController's queue, the lock is removed and the step completes.
 */
using ElmeNex.Core.Utils;
using UnityEngine;
using System.Collections.Generic;
using ObnoNex.Maps;
using ObnoNex.AppManager;

public class ShowEventStartSlowAnimation : FlowAction
{
    private List<string> animationsPlaying = new List<string>();
    /// <summary>
    /// Filled in Init from MapController's queue. Each entry's custom_action_key is the string
    /// OnCustomActionCompleted must receive for that entry to count as done.
    /// </summary>
    private List<CustomActionEnterMapListener.CustomActionEnterMap> animationsToPlay = new List<CustomActionEnterMapListener.CustomActionEnterMap>();

    public ShowEventStartSlowAnimation() { }

    protected override void Init()
    {
        animationsPlaying.Clear();
        animationsToPlay.Clear();
        foreach (CustomActionEnterMapListener.CustomActionEnterMap action in Singleton<MapController>.Instance.QueuedCustomActions)
        {
            if (action.progresionValidation.flowAction == MapEventData.FlowAction.EventStartSlow)
            {
                animationsToPlay.Add(action);
            }
        }
    }

    protected override System.Collections.IEnumerator CheckCondition(System.Action<bool> hasToRun)
    {
        // With no EventStartSlow entry queued, the step is skipped and neither the handler nor the
        // lock is added.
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
        // Remove drops only the first match, so duplicate keys each need their own completion, and
        // keys not listed leave the count unchanged.
        animationsPlaying.Remove(s);
        CheckEndCondition();
    }

    private void CheckEndCondition()
    {
        if (animationsPlaying.Count == 0)
        {
            CustomActionEnterMapListener.OnActionCompleted -= OnCustomActionCompleted;
            Singleton<MapController>.Instance.ClearQueuedCustomActions(new List<MapEventData.FlowAction>() { MapEventData.FlowAction.EventStartSlow });
            Singleton<InputManager>.Instance.RemoveLockContext(InputManagerLockContext.MapFlowAction);
            ActionCompleted();
        }
    }
}
