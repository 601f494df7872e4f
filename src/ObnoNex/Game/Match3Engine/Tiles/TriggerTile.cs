using System;
using ElmeNex.Core.Utils;
using UnityEngine;

/// <summary>
/// A special tile that launches a destroy effect when it is destroyed (bombs, line clearers, colour
/// and crystal bombs). Destroying it launches triggerEffect with this tile as owner and keeps the
/// tile on the board as destroying; the effect calls FinishDestruction when it is the moment to
/// take the tile away. Combined triggers (swapped with another trigger) and tiles told not to use
/// their effect are destroyed straight away: the combination launches its own effect.
/// </summary>
public class TriggerTile : SpecialTile
{
    [Header("Trigger")]
    public GameObject triggerEffect;

    /// <summary>
    /// Colour the effect works with; the tile's own colour unless something (a blast, a swap) set
    /// another before the effect is launched.
    /// </summary>
    [Colors]
    [HideInInspector]
    public int destroyColor;

    [HideInInspector]
    public bool isTriggerCombined;

    /// <summary>
    /// Raised when a trigger launches its own effect.
    /// </summary>
    public static event Action<TriggerTile, DestroyEffect> OnTriggerEffectLaunched;

    protected bool isEffectLaunched;
    private bool isFinished;
    private bool pendingUseEffect = true;
    private bool pendingUsePoints = true;
    private bool pendingUseSound = true;
    private bool pendingUseBulkFxSound = true;

    public override bool isTrigger
    {
        get { return true; }
    }

    public bool IsEffectLaunched
    {
        get { return isEffectLaunched; }
    }

    /// <summary>
    /// Colour the effect uses when nothing set destroyColor: the tile's own.
    /// </summary>
    protected virtual int GetDefaultDestroyColor()
    {
        return tileColor;
    }

    /// <summary>
    /// False when the tile must go without launching its effect.
    /// </summary>
    protected virtual bool CanLaunchEffect()
    {
        return useDestroyEffect && !isTriggerCombined && triggerEffect != null;
    }

    protected override void TileDestroy(bool useEffect, bool usePoints = true, bool useSound = true, bool useBulkFxSound = true)
    {
        if (isEffectLaunched)
        {
            // The running effect finishes the tile.
            return;
        }

        if (!CanLaunchEffect())
        {
            isFinished = true;
            base.TileDestroy(useEffect, usePoints, useSound, useBulkFxSound);
            OnDestructionFinished();
            return;
        }

        pendingUseEffect = useEffect;
        pendingUsePoints = usePoints;
        pendingUseSound = useSound;
        pendingUseBulkFxSound = useBulkFxSound;

        isEffectLaunched = true;
        isDestroying = true;
        cantBeTarget = true;

        if (destroyColor <= 0)
        {
            destroyColor = GetDefaultDestroyColor();
        }

        LaunchEffect();
    }

    /// <summary>
    /// Spawns the trigger effect and hands it this tile. Without an effect component the tile is
    /// finished at once.
    /// </summary>
    protected virtual void LaunchEffect()
    {
        GameObject effectObject = Instantiate(triggerEffect);
        DestroyEffect effect = effectObject.GetComponent<DestroyEffect>();
        if (effect == null)
        {
            Debug.LogError("[TriggerTile] The trigger effect of " + name + " has no DestroyEffect");
            Destroy(effectObject);
            FinishDestruction();
            return;
        }

        if (Singleton<Match3Manager>.IsInstanceValid && Singleton<Match3Manager>.Instance.fxPool != null)
        {
            effectObject.transform.SetParent(Singleton<Match3Manager>.Instance.fxPool, true);
        }
        effectObject.transform.position = transform.position;

        if (OnTriggerEffectLaunched != null)
        {
            OnTriggerEffectLaunched(this, effect);
        }

        effect.InitAndLaunchEffect(this);
    }

    /// <summary>
    /// Takes the tile away for good: called by its effect (or a combination) when its part is done.
    /// Calling it again does nothing.
    /// </summary>
    public void FinishDestruction()
    {
        if (this == null || isFinished)
        {
            return;
        }

        isFinished = true;
        isDestructible = true;
        base.TileDestroy(pendingUseEffect, pendingUsePoints, pendingUseSound, pendingUseBulkFxSound);
        OnDestructionFinished();
    }

    /// <summary>
    /// Runs once the tile has left the board.
    /// </summary>
    protected virtual void OnDestructionFinished()
    {
    }
}
