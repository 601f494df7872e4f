/*
 * Plays this object's Animator "Cover" trigger whenever the first TrainingDroidAnimator found at
 * Start raises OnTargeting; it unsubscribes in OnDestroy.
 */
using ElmeNex.Core.Utils;
using UnityEngine;

public class AhoskaTrainingDroidActions : MonoBehaviour
{
    private TrainingDroidAnimator training;
    private Animator anim;

    private void Start()
    {
        anim = GetComponent<Animator>();

        training = FindObjectOfType<TrainingDroidAnimator>();

        if (training != null)
        {
            training.OnTargeting += HandleOnShootingAction;
        }
    }

    private void OnDestroy()
    {
        // Null when no droid existed at Start, so there is nothing to detach.
        if (training != null)
        {
            training.OnTargeting -= HandleOnShootingAction;
        }
    }

    private void HandleOnShootingAction()
    {
        if (anim != null)
        {
            anim.SetTrigger("Cover");
        }
    }
}
