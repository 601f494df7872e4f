using System;
using UnityEngine;

/// <summary>
/// A tile made of layers that cannot be matched: each hit (a destroy call, a blast, a match next to
/// it when it takes collateral hits) takes one layer, and the tile is destroyed with its last one.
/// Blockers of a regenerator island can grow layers back (RegenTile).
/// </summary>
public class BlockerTile : AbstractTile
{
    /// <summary>
    /// Raised on every hit that leaves the blocker on the board.
    /// </summary>
    public static event Action<BlockerTile> OnWasBlockerHit;

    /// <summary>
    /// Raised when the blocker grew a layer back.
    /// </summary>
    public static event Action<BlockerTile> OnHasBlockerRegenerated;

    [Header("Blocker Settings")]
    [SerializeField]
    protected int numLayers = 1;
    /// <summary>
    /// A match next to the blocker hits it.
    /// </summary>
    public bool hasColateralHits = true;

    [Header("Regeneration")]
    public bool canRegen = true;
    public bool canStopRegen;
    /// <summary>
    /// Layers that never regrow; with canStopRegen the blocker regrows only above them.
    /// </summary>
    public int finishRegenAt;
    public int maxRegenLayers = 3;

    private NeighbourMatchesListener neighbourListener;
    private int lastCollateralHitFrame = -1;

    public int NumLayers
    {
        get { return numLayers; }
        set { numLayers = Mathf.Max(0, value); }
    }

    public override bool IsBlocker
    {
        get { return true; }
    }

    protected override void Awake()
    {
        base.Awake();
        CanBeMatched = false;
        canBeShuffled = false;
    }

    public override void InitAfterAttachedToBoard()
    {
        base.InitAfterAttachedToBoard();
        ListenToNeighbours();
    }

    protected override void Start()
    {
        base.Start();
        ListenToNeighbours();
    }

    protected override void OnDestroy()
    {
        if (neighbourListener != null)
        {
            neighbourListener.OnNeighborTileMatched -= HandleOnNeighborTileMatched;
            neighbourListener.OnNeighborTileForcesEventLaunch -= HandleOnNeighborTileForcesEventLaunch;
        }

        base.OnDestroy();
    }

    private void ListenToNeighbours()
    {
        if (neighbourListener != null)
        {
            return;
        }

        neighbourListener = GetComponent<NeighbourMatchesListener>();
        if (neighbourListener == null)
        {
            neighbourListener = gameObject.AddComponent<NeighbourMatchesListener>();
        }
        neighbourListener.OnNeighborTileMatched += HandleOnNeighborTileMatched;
        neighbourListener.OnNeighborTileForcesEventLaunch += HandleOnNeighborTileForcesEventLaunch;
    }

    #region Hits

    /// <summary>
    /// A matched neighbour hits the blocker once per frame, however many tiles of the match touch it.
    /// </summary>
    protected virtual void HandleOnNeighborTileMatched(NeighbourMatchesListener listener, Match3BoardPiece piece, AbstractTile tile)
    {
        if (tile != null && tile.IsMatched && hasColateralHits && !IsCovered)
        {
            ReceiveCollateralHit(tile);
        }
    }

    /// <summary>
    /// A neighbour taken by an effect does not hit blockers by default.
    /// </summary>
    protected virtual void HandleOnNeighborTileForcesEventLaunch(NeighbourMatchesListener listener, Match3BoardPiece piece, AbstractTile tile)
    {
    }

    protected void ReceiveCollateralHit(AbstractTile source)
    {
        if (lastCollateralHitFrame == Time.frameCount || isDestroying)
        {
            return;
        }

        lastCollateralHitFrame = Time.frameCount;
        destroyedBy = source != null ? source.destroyedBy : string.Empty;
        Destroy(true, true, true, true);
    }

    /// <summary>
    /// Takes a layer and tells whether the blocker broke: with more than one layer left it only loses
    /// one; a forced break takes them all.
    /// </summary>
    public override bool BreakGem(bool isForceBreak = false)
    {
        if (isForceBreak)
        {
            NumLayers = 0;
            return base.BreakGem(isForceBreak);
        }

        if (numLayers > 1)
        {
            NumLayers = numLayers - 1;
            RaiseOnWasBlockerHit();
            HittingTile();
            return false;
        }

        return base.BreakGem(isForceBreak);
    }

    protected override void PrepareDestroy()
    {
        base.PrepareDestroy();
        if (numLayers > 0)
        {
            NumLayers = numLayers - 1;
        }
    }

    /// <summary>
    /// With layers left the hit only shows; the last layer destroys the tile.
    /// </summary>
    protected override void TileDestroy(bool useEffect, bool usePoints = true, bool useSound = true, bool useBulkFxSound = true)
    {
        if (numLayers > 0)
        {
            RaiseOnWasBlockerHit();
            HittingTile();
            return;
        }

        base.TileDestroy(useEffect, usePoints, useSound, useBulkFxSound);
    }

    protected void RaiseOnWasBlockerHit()
    {
        if (OnWasBlockerHit != null)
        {
            OnWasBlockerHit(this);
        }
    }

    #endregion

    #region Regeneration

    /// <summary>
    /// Grows one layer back.
    /// </summary>
    public virtual void RegenTile()
    {
        if (isDestroying)
        {
            return;
        }

        NumLayers = numLayers + 1;

        AbstractBlockerRenderer blockerRenderer = GetBlockerRenderer();
        if (blockerRenderer != null)
        {
            blockerRenderer.RegenBlocker();
        }

        if (OnHasBlockerRegenerated != null)
        {
            OnHasBlockerRegenerated(this);
        }
    }

    protected AbstractBlockerRenderer GetBlockerRenderer()
    {
        return tileGraphicController != null ? tileGraphicController.GetRendererComponent() as AbstractBlockerRenderer : null;
    }

    #endregion
}
