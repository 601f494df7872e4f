using System;
using UnityEngine;

/// <summary>
/// Put on a board piece (or anything an effect may sweep over): effects whose trigger listeners
/// touch it report themselves here, and listeners hear which effect entered, stayed or left.
/// DestroyEffectPosition is the point effects aim at when they target this object.
/// </summary>
public class DestroyEffectDetector : MonoBehaviour
{
    public event Action<DestroyEffect> OnDestroyEffectEnter;
    public event Action<DestroyEffect> OnDestroyEffectStay;
    public event Action<DestroyEffect> OnDestroyEffectExit;

    private Vector3? destroyEffectPosition;

    public Vector3 DestroyEffectPosition
    {
        get { return destroyEffectPosition.HasValue ? destroyEffectPosition.Value : transform.position; }
        set { destroyEffectPosition = value; }
    }

    public void RaiseDestroyEffectEnter(DestroyEffect effect)
    {
        if (OnDestroyEffectEnter != null)
        {
            OnDestroyEffectEnter(effect);
        }
    }

    public void RaiseDestroyEffectStay(DestroyEffect effect)
    {
        if (OnDestroyEffectStay != null)
        {
            OnDestroyEffectStay(effect);
        }
    }

    public void RaiseDestroyEffectExit(DestroyEffect effect)
    {
        if (OnDestroyEffectExit != null)
        {
            OnDestroyEffectExit(effect);
        }
    }
}
