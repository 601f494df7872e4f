using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Optional component on a window's root holding that window's entry/exit animations. The
/// WindowManager asks it for the animation of each transition, it sets the animation's trigger on
/// the window's Animator and raises OnAnimationStart / OnAnimationEnd around it; the manager times
/// the animation in game time. Entry and Exit play those animations on their own (for pieces of a
/// window that come and go, such as promotion buttons), timed by this component.
/// </summary>
public class WindowAnimator : MonoBehaviour
{
    public event Action<GUIAnimation> OnAnimationStart;
    public event Action<GUIAnimation> OnAnimationEnd;

    public Animator animator;
    public List<GUIAnimation> animations = new List<GUIAnimation>();

    public GUIAnimation CurrentAnimation { get; private set; }

    /// <summary>
    /// The animation set for that context, or null.
    /// </summary>
    public GUIAnimation GetAnimation(GUIAnimationContext context)
    {
        if (animations == null)
        {
            return null;
        }
        for (int i = 0; i < animations.Count; i++)
        {
            if (animations[i] != null && animations[i].context == context)
            {
                return animations[i];
            }
        }
        return null;
    }

    public void Entry()
    {
        Play(GUIAnimationContext.Entry);
    }

    public void Exit()
    {
        Play(GUIAnimationContext.Exit);
    }

    /// <summary>
    /// Plays the animation of that context now and ends it after its duration (at once when the
    /// component is inactive or the animation has no duration).
    /// </summary>
    public void Play(GUIAnimationContext context)
    {
        GUIAnimation animation = GetAnimation(context) ?? new GUIAnimation(context, context.ToString(), 0f);
        AnimationStarted(animation);
        if (animation.duration > 0f && isActiveAndEnabled)
        {
            StartCoroutine(EndAfter(animation));
        }
        else
        {
            AnimationEnded(animation);
        }
    }

    private System.Collections.IEnumerator EndAfter(GUIAnimation animation)
    {
        yield return new WaitForSeconds(animation.duration);
        AnimationEnded(animation);
    }

    internal void AnimationStarted(GUIAnimation animation)
    {
        CurrentAnimation = animation;
        if (animator == null)
        {
            animator = GetComponent<Animator>();
        }
        if (animator != null && !string.IsNullOrEmpty(animation.trigger))
        {
            animator.SetTrigger(animation.trigger);
        }
        if (OnAnimationStart != null)
        {
            OnAnimationStart(animation);
        }
    }

    internal void AnimationEnded(GUIAnimation animation)
    {
        if (CurrentAnimation == animation)
        {
            CurrentAnimation = null;
        }
        if (OnAnimationEnd != null)
        {
            OnAnimationEnd(animation);
        }
    }
}
