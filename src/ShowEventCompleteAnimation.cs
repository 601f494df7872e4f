/*
 * Plays all queued map custom actions tagged EventComplete at once, with map input locked and the
 * path drawer hidden. It completes after each action has reported completion by key, then clears
 * those queued actions and unlocks input. There is no initial delay, and the path drawer is not
 * turned back on here.
 */
using System.Collections;
using System.Collections.Generic;
using ElmeNex.Core.Utils;
using ObnoNex.Maps;

public class ShowEventCompleteAnimation : FlowAction
{
    private List<string> animationsPlaying = new List<string>();
    private List<CustomActionEnterMapListener.CustomActionEnterMap> animationsToPlay = new List<CustomActionEnterMapListener.CustomActionEnterMap>();

    protected override void Init()
    {
        // Cleared so only the actions queued at Init time are played.
        animationsPlaying.Clear();
        animationsToPlay.Clear();

        foreach (CustomActionEnterMapListener.CustomActionEnterMap act in Singleton<MapController>.Instance.QueuedCustomActions)
        {
            if (act.progresionValidation.flowAction == MapEventData.FlowAction.EventComplete)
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
        // Subscribed before any event is invoked, so completions raised during Invoke are counted.
        CustomActionEnterMapListener.OnActionCompleted += OnCustomActionCompleted;
        Singleton<InputManager>.Instance.AddLockContext(InputManagerLockContext.MapFlowAction);

        //pathDrawer initial configuration
        Singleton<MapController>.Instance.pathDrawer.SetPathDrawerActive(false);

        // All keys are recorded before invoking, so the count cannot reach zero until every action
        // has finished.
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
        animationsPlaying.Remove(s);
        CheckEndCondition();
    }

    void CheckEndCondition()
    {
        if (animationsPlaying.Count == 0)
        {
            CustomActionEnterMapListener.OnActionCompleted -= OnCustomActionCompleted;
            Singleton<ObnoNex.Maps.MapController>.Instance.ClearQueuedCustomActions(new List<MapEventData.FlowAction>() { MapEventData.FlowAction.EventComplete });

            Singleton<InputManager>.Instance.RemoveLockContext(InputManagerLockContext.MapFlowAction);
            ActionCompleted();
        }
    }
}
