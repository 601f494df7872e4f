/*
 * Base component for power-up actions, where subclasses implement Activate and Deactivate and call
 * the protected helpers to notify subscribers.
 */
using System;
using UnityEngine;

public abstract class AbstractPowerUpAction : MonoBehaviour
{
    public event Action OnActionComplete;
    public event Action OnManualPartEnded;

    public abstract void Activate();
    public abstract void Deactivate();

    protected void ActionComplete()
    {
        // The null check skips raising the event when nothing has subscribed.
        if (OnActionComplete != null)
            OnActionComplete();
    }

    protected void ManualPartEnded()
    {
        if (OnManualPartEnded != null)
            OnManualPartEnded();
    }

    [HideInInspector]
    public bool wasDestroyEffectCanceled = false;
}
