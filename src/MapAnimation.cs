/*
 * Map input is locked under the MapFlowAction context from Action until every selected action
 * reports back. Init collects the queued entries tagged Planet or Event. Action records each key
 * in animationsPlaying and only then invokes the events, so completions raised during invocation
 * find their key already listed. When the list empties, the handler is detached, the matching
 * queue entries are cleared, the lock is removed and the action completes.
 */
using ElmeNex.Core.Utils;
using UnityEngine;
using System.Collections.Generic;
using ObnoNex.Maps;
using ObnoNex.AppManager;

/// <summary>
/// Plays every queued Planet and Event custom action and waits for all.
/// </summary>
public class MapAnimation : FlowAction
{
    /// <summary>
    /// Holds the keys still awaited. List.Remove drops only the first match, so two entries that
    /// share a key need two completion calls.
    /// </summary>
    private List<string> animationsPlaying = new List<string>();
    private List<CustomActionEnterMapListener.CustomActionEnterMap> animationsToPlay = new List<CustomActionEnterMapListener.CustomActionEnterMap>();

    public MapAnimation() { }

    protected override void Init() 
    {
        animationsPlaying.Clear();
        animationsToPlay.Clear();
        foreach (CustomActionEnterMapListener.CustomActionEnterMap action in Singleton<MapController>.Instance.QueuedCustomActions)
        {
            // Only Planet and Event entries are selected; actions owned by other steps are left to them.
            if (action.progresionValidation.flowAction == MapEventData.FlowAction.Planet || action.progresionValidation.flowAction == MapEventData.FlowAction.Event)
            {
                animationsToPlay.Add(action);
            }
        }
    }

    protected override System.Collections.IEnumerator CheckCondition(System.Action<bool> hasToRun)
    {
        // An empty selection skips the step, so the input lock is not taken when there is nothing
        // to wait for.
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
        // Keys not in the list, such as completions from actions this step did not start, leave it
        // unchanged but still trigger the count check.
        animationsPlaying.Remove(s);
        CheckEndCondition();
    }

    private void CheckEndCondition()
    {
        if (animationsPlaying.Count == 0)
        {
            CustomActionEnterMapListener.OnActionCompleted -= OnCustomActionCompleted;
            // Only Planet and Event entries are cleared; other tags stay queued for their
            // own steps.
            Singleton<MapController>.Instance.ClearQueuedCustomActions(new List<MapEventData.FlowAction>() { MapEventData.FlowAction.Planet, MapEventData.FlowAction.Event });
            Singleton<InputManager>.Instance.RemoveLockContext(InputManagerLockContext.MapFlowAction);
            ActionCompleted();
        }
    }
}
