/*
 * Abstract destroy-effect base keeping one list, shared by every instance, of tiles already hit by
 * an effect, and dropping a tile from it when the turn director reports it destroyed or its game
 * object is destroyed. Instances subscribe in Awake and unsubscribe in OnDestroy.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public abstract class SWDestroyEffect : DestroyEffect
{
    [Header("SWDestroyEffect parameters")]
    public bool canHitPanels;

    protected string destroyEffectType = String.Empty;
    [SerializeField]
    protected static List<AbstractTile> alreadyHitByEffectTile = new List<AbstractTile>();

    public string DestroyEffectType 
    {
        get { return destroyEffectType; }
    }

    public static event Action<AbstractTile> OnTileScalePunchDisable;

    protected override void Awake()
    {
        base.Awake();
        // Each live instance subscribes, so a removal may run several times; the Contains check
        // makes repeats harmless.
        Match3TurnDirector.OnAnyTileDestroyed += HandleOnAnyTileDestroyed;
        AbstractTile.OnAnyTileGameObjDestroyed += HandleOnAnyTileGameObjDestroyed;
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        Match3TurnDirector.OnAnyTileDestroyed -= HandleOnAnyTileDestroyed;
        AbstractTile.OnAnyTileGameObjDestroyed -= HandleOnAnyTileGameObjDestroyed;
    }

    private void HandleOnAnyTileDestroyed(AbstractTile tile)
    {
        if(alreadyHitByEffectTile.Contains(tile))
        {
            alreadyHitByEffectTile.Remove(tile);
        }
    }

    private void HandleOnAnyTileGameObjDestroyed(AbstractTile tile)
    {
        if (alreadyHitByEffectTile.Contains(tile))
        {
            alreadyHitByEffectTile.Remove(tile);
        }
    }

    protected void TriggerOnTileScalePunchDisable(AbstractTile tile)
    {
        // Skips raising the event when no listener is attached.
        if (OnTileScalePunchDisable != null)
        {
            OnTileScalePunchDisable(tile);
        }
    }
}
