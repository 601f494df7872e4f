using System;
using UnityEngine;

/// <summary>
/// A gem locked in metal: the layers are the metal; when the last one breaks the gem inside is set
/// free as a normal tile of defaultTileColor on the same piece.
/// </summary>
public class MetalGemBlockerTile : BlockerTile
{
    public static event Action<MetalGemBlockerTile> OnMetalGemBlockerTileDestroyed;

    [Colors]
    public int defaultTileColor = 1;

    public override void InitComponent()
    {
        base.InitComponent();
        InitRenderer();
    }

    private void InitRenderer()
    {
        AbstractBlockerRenderer blockerRenderer = GetBlockerRenderer();
        if (blockerRenderer != null)
        {
            blockerRenderer.Init(NumLayers, defaultTileColor, this);
        }
    }

    public override void HittingTile()
    {
        base.HittingTile();
        AbstractBlockerRenderer blockerRenderer = GetBlockerRenderer();
        if (blockerRenderer != null)
        {
            blockerRenderer.HitBlocker();
        }
    }

    /// <summary>
    /// Sets the metal layers without a hit.
    /// </summary>
    public void ForceChangeLayer(int layers)
    {
        NumLayers = layers;
        AbstractBlockerRenderer blockerRenderer = GetBlockerRenderer();
        if (blockerRenderer != null)
        {
            blockerRenderer.SilentChangeOfLayers(layers);
        }
    }

    protected override void TileDestroy(bool useEffect, bool usePoints = true, bool useSound = true, bool useBulkFxSound = true)
    {
        if (NumLayers > 0)
        {
            base.TileDestroy(useEffect, usePoints, useSound, useBulkFxSound);
            return;
        }

        if (OnMetalGemBlockerTileDestroyed != null)
        {
            OnMetalGemBlockerTileDestroyed(this);
        }

        AbstractBoardPiece piece = BoardPiece;
        base.TileDestroy(useEffect, usePoints, useSound, useBulkFxSound);

        // The freed gem takes the emptied piece.
        if (defaultTileColor > 0 && piece != null && piece.Tile == null && piece.Board != null && piece.Board.boardRenderer != null &&
            piece.Board.boardRenderer.GetTilePrefab(TileType.Normal) != null)
        {
            piece.Board.boardRenderer.SpawnSpecificTileAt(piece.BoardPosition, TileType.Normal, defaultTileColor, false);
        }
    }
}
