using System;

/// <summary>
/// One window animation: the moment it plays for (context), the Animator trigger that plays it
/// (empty: none) and how long it lasts in seconds. A negative duration means "use the manager's
/// default duration" (WindowManagerSettings.navigationDefaultDuration / popupDefaultDuration).
/// </summary>
[Serializable]
public class GUIAnimation
{
    public GUIAnimationContext context;
    public string trigger;
    public float duration = -1f;

    public GUIAnimation()
    {
    }

    public GUIAnimation(GUIAnimationContext context, string trigger, float duration)
    {
        this.context = context;
        this.trigger = trigger;
        this.duration = duration;
    }
}
