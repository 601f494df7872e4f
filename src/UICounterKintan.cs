/*
 * Counter variant that sets the named animator bool to true in Pulsate and false in Idle. Both
 * fields must be assigned in the inspector.
 */
using UnityEngine;

public class UICounterKintan : UICounter
{
    public enum ArrowDirection
    {
        Left,
        Right
    };

    [SerializeField]
    private string pulstateBool;

    [SerializeField]
    private Animator animator;

    public void Pulsate()
    {
        animator.SetBool(pulstateBool, true);
    }

    public void Idle()
    {
        animator.SetBool(pulstateBool, false);
    }
}
