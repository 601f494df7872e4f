/*
 * Mirrors a training droid's targeting and shooting events onto another Animator by setting the
 * configured triggers. Start subscribes to the first TrainingDroidAnimator found in the scene, and
 * OnDestroy unsubscribes from that same instance. If none exists at Start, no events are received
 * afterwards. An unset animator or an empty trigger name makes the matching handler do nothing.
 */
using ObnoNex.Game.Match3Engine.GameFlow;
using UnityEngine;

public class TrainingDroidEventsListener : MonoBehaviour
{
    public Animator animator;

    public string OnTargetingTrigger;
    public string OnShotingTrigger;

    private TrainingDroidAnimator trainingAnim;

    void Start()
    {
        trainingAnim = FindObjectOfType<TrainingDroidAnimator>();

        if (trainingAnim != null)
        {
            trainingAnim.OnTargeting += HandleOntTargetingAction;
            trainingAnim.OnShooting += HandleOnShotingAction;
        }
    }

    void OnDestroy()
    {
        if (trainingAnim != null)
        {
            trainingAnim.OnTargeting -= HandleOntTargetingAction;
            trainingAnim.OnShooting -= HandleOnShotingAction;
        }
    }

    void HandleOnShotingAction()
    {
        if(animator != null && !string.IsNullOrEmpty(OnShotingTrigger))
        {
            animator.SetTrigger(OnShotingTrigger);
        }
    }

    void HandleOntTargetingAction()
    {
        if (animator != null && !string.IsNullOrEmpty(OnTargetingTrigger))
        {
            animator.SetTrigger(OnTargetingTrigger);
        }
    }
}
