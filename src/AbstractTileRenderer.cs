/*
 * Base for tile renderers: each finds its owning tile through the parent hierarchy on Start, while
 * subclasses supply initialization, reset and appear-effect logic.
 */
#region

using System;
using ElmeNex.Core.Utils;
using UnityEngine;

#endregion

public abstract class AbstractTileRenderer : MonoBehaviour
{

    public static float maxAppearTime = 0;
    public static event Action OnAppearEffectsFinished;

    public AbstractTile ownerTile { get; set; }
    public bool hasAppearEffect;
    public float appearTime = 1.25F;

    protected virtual void Start()
    {
        ownerTile = GetComponentInParent<AbstractTile>();
    }

    public static void TriggerOnAppearEffectsFinished()
    {
        // Static, so one call notifies every subscriber no matter which renderer finished; nothing
        // happens when no one has subscribed.
        if (OnAppearEffectsFinished != null)
        {
            OnAppearEffectsFinished();
        }
    }

    #region Methods to Implement

    public abstract void Init(params object[] initParameters);
    protected abstract void Reset();
    protected abstract void Awake();
    protected abstract void ExecuteAppearEffect();
    protected abstract void DelayedExecuteAppearEffect();

    #endregion
}
