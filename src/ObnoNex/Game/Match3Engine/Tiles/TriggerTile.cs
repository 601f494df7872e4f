using System;
using ElmeNex.Core.Utils;
using UnityEngine;

/// <summary>
/// A special tile that launches a destroy effect when it is destroyed (bombs, line clearers, colour
/// and crystal bombs). Destroying it launches triggerEffect with this tile as owner and keeps the
/// tile on the board as destroying; the effect calls FinishDestruction (or, for a combined owner,
/// Destroy) when it is the moment to take the tile away. Of two triggers combined by a switch, the
/// one switched first launches the combination effect; tiles told not to use their effect go
/// straight away.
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

    /// <summary>
    /// Colour the effect uses when nothing set destroyColor: the tile's own.
    /// </summary>
    protected virtual int GetDefaultDestroyColor()
    {
        return tileColor;
    }

    /// <summary>
    /// False when the tile must go without launching any effect.
    /// </summary>
    protected virtual bool CanLaunchEffect()
    {
        return useDestroyEffect;
    }

    protected override void TileDestroy(bool useEffect, bool usePoints = true, bool useSound = true, bool useBulkFxSound = true)
    {
        if (isEffectLaunched)
        {
            // The running effect finishes the tile.
            return;
        }

        if (isTriggerCombined && CanLaunchEffect() && DelegateToCombinationLeader())
        {
            // The partner leads the combination and takes this tile along later.
            return;
        }

        GameObject effectPrefab = CanLaunchEffect() ? GetEffectToLaunch() : null;
        if (effectPrefab == null)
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
        CanBeMatched = false;

        if (destroyColor <= 0)
        {
            destroyColor = GetDefaultDestroyColor();
        }

        LaunchEffect(effectPrefab);
    }

    /// <summary>
    /// Which of two combined triggers launches the combination: a colour bomb, else a crystal bomb,
    /// else the tile switched first. True when the partner leads and has not launched yet: it is
    /// destroyed now (launching the combination) and this tile waits to be taken along.
    /// </summary>
    private bool DelegateToCombinationLeader()
    {
        TriggerTile partner = theOtherTileSwitched as TriggerTile;
        if (partner == null || !partner.isTriggerCombined || partner.theOtherTileSwitched != this)
        {
            return false;
        }

        int ownRank = GetCombinationRank(this);
        int partnerRank = GetCombinationRank(partner);
        bool partnerLeads = partnerRank > ownRank || (partnerRank == ownRank && !wasTappedFirst && partner.wasTappedFirst);
        if (!partnerLeads)
        {
            wasTappedFirst = true;
            partner.wasTappedFirst = false;
            return false;
        }

        if (partner.isEffectLaunched || partner.isDestroying)
        {
            // Already running: this is the combination taking this tile along.
            return false;
        }

        partner.wasTappedFirst = true;
        wasTappedFirst = false;
        partner.Destroy(true, true, true, true);
        return true;
    }

    private static int GetCombinationRank(TriggerTile tile)
    {
        if (tile is ColorBombTile)
        {
            return 2;
        }
        if (tile is CrystalBombTile)
        {
            return 1;
        }
        return 0;
    }

    /// <summary>
    /// The effect this destruction launches. The leader of a combination launches the combination
    /// effect its AbstractCombinationLauncher gives for the partner; without one, both tiles go off
    /// with their own effects. The partner of a running combination launches nothing.
    /// </summary>
    protected virtual GameObject GetEffectToLaunch()
    {
        if (!isTriggerCombined)
        {
            return triggerEffect;
        }

        TriggerTile partner = theOtherTileSwitched as TriggerTile;
        if (partner == null || partner.isDestroying)
        {
            // Taken along by the partner's combination.
            return partner == null ? triggerEffect : null;
        }

        AbstractCombinationLauncher launcher = GetComponent<AbstractCombinationLauncher>();
        DestroyEffect combination = launcher != null ? GetCombinationEffect(launcher, partner) : null;
        if (combination != null)
        {
            NotifyCombination(partner);
            return combination.gameObject;
        }

        // No combination for this pair: each tile goes off on its own.
        isTriggerCombined = false;
        partner.isTriggerCombined = false;
        partner.theOtherTileSwitched = null;
        theOtherTileSwitched = null;
        if (partner.gravity != null)
        {
            partner.gravity.AffectsGravity = true;
        }
        partner.Destroy(true, true, true, true);
        return triggerEffect;
    }

    /// <summary>
    /// Combination sounds.
    /// </summary>
    private void NotifyCombination(TriggerTile partner)
    {
        bool ownDirectional = this is DirectionalDestroyTile;
        bool partnerDirectional = partner is DirectionalDestroyTile;
        if (ownDirectional && partnerDirectional)
        {
            GameplayAudioEventsBroadcaster.NotifyDirectionalWithDirectionalDestroyed(this, partner);
        }
        else if (this is ColorBombTile && partner is ColorBombTile)
        {
            GameplayAudioEventsBroadcaster.NotifyColorBombWithColorBombDestroyed();
        }
        else if ((ownDirectional && partner is BombTile) || (partnerDirectional && this is BombTile))
        {
            GameplayAudioEventsBroadcaster.NotifyDirectionalWithBombDestroyed();
        }
    }

    private static DestroyEffect GetCombinationEffect(AbstractCombinationLauncher launcher, TriggerTile partner)
    {
        if (partner is ColorBombTile)
        {
            return launcher.combinedWithColorBomb;
        }
        if (partner is CrystalBombTile)
        {
            return launcher.combinedWithCrystalBomb;
        }
        if (partner is BombTile)
        {
            return launcher.combinedWithBomb;
        }
        if (partner is DirectionalDestroyTile)
        {
            return launcher.combinedWithDirectional;
        }
        return null;
    }

    /// <summary>
    /// Spawns the effect and hands it this tile. Without an effect component the tile is finished
    /// at once.
    /// </summary>
    protected virtual void LaunchEffect(GameObject effectPrefab)
    {
        GameObject effectObject = Instantiate(effectPrefab);
        DestroyEffect effect = effectObject.GetComponent<DestroyEffect>();
        if (effect == null)
        {
            Debug.LogError("[TriggerTile] The effect " + effectPrefab.name + " of " + name + " has no DestroyEffect");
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
    /// A combination effect ends its owner with Destroy.
    /// </summary>
    protected override void DestroyWhileDestroying()
    {
        if (isEffectLaunched && isTriggerCombined)
        {
            FinishDestruction();
        }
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
