/*
 * Waits waitTime, then plays the queued map custom actions tagged EventCheckpointCompleted with
 * map input locked. When every action has reported completion, it clears those queued actions,
 * unlocks input and completes. Completion is tracked through the custom action keys still left in
 * animationsPlaying.
 */
using System.Collections;
using System.Collections.Generic;
using ElmeNex.Core.Utils;
using ObnoNex.Maps;
using UnityEngine;

public class ShowEventCheckpointCompletedAnimation : FlowAction
{
    public float waitTime = 1.0f;

    private List<string> animationsPlaying = new List<string>();
    private List<CustomActionEnterMapListener.CustomActionEnterMap> animationsToPlay = new List<CustomActionEnterMapListener.CustomActionEnterMap>();

    protected override void Init()
    {
        // Clearing both lists means a rerun of Init starts from only the actions queued now.
        animationsPlaying.Clear();
        animationsToPlay.Clear();

        foreach (CustomActionEnterMapListener.CustomActionEnterMap act in Singleton<MapController>.Instance.QueuedCustomActions)
        {
            if (act.progresionValidation.flowAction == MapEventData.FlowAction.EventCheckpointCompleted)
            {
                animationsToPlay.Add(act);
            }
        }

    }

    protected override IEnumerator CheckCondition(System.Action<bool> hasToRun)
    {
        hasToRun(animationsToPlay.Count != 0);
        yield return null;
    }

    protected override void Action()
    {
        StartCoroutine(ActionCorutine());
    }

    IEnumerator ActionCorutine()
    {
        yield return new WaitForSeconds(waitTime);
        // All keys are recorded before any event is invoked, so an action that completes during
        // Invoke cannot bring the count to zero early.
        CustomActionEnterMapListener.OnActionCompleted += OnCustomActionCompleted;
        Singleton<InputManager>.Instance.AddLockContext(InputManagerLockContext.MapFlowAction);
        foreach (CustomActionEnterMapListener.CustomActionEnterMap act in animationsToPlay)
        {
            animationsPlaying.Add(act.custom_action_key);
        }
        foreach (CustomActionEnterMapListener.CustomActionEnterMap act in animationsToPlay)
        {
            act.unityEvent.Invoke();
        }           
    }

    void OnCustomActionCompleted(string s)
    {
        // Remove drops one matching key; keys from unrelated actions are not in the list and
        // change nothing. With duplicate keys, each completion removes one entry.
        animationsPlaying.Remove(s);
        CheckEndCondition();
    }

    void CheckEndCondition()
    {
        if (animationsPlaying.Count == 0)
        {
            CustomActionEnterMapListener.OnActionCompleted -= OnCustomActionCompleted;
            Singleton<ObnoNex.Maps.MapController>.Instance.ClearQueuedCustomActions(new List<MapEventData.FlowAction>() { MapEventData.FlowAction.EventCheckpointCompleted });

            Singleton<InputManager>.Instance.RemoveLockContext(InputManagerLockContext.MapFlowAction);
            ActionCompleted();
        }
    }
}
