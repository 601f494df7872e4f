using System;
using UnityEngine;

/// <summary>
/// Quicksand: a regenerating blocker. Its renderer shows the regrowing layers above the
/// finishRegenAt layers that never come back.
/// </summary>
public class QuickSandBlockerTile : BlockerTile
{
    public static event Action<QuickSandBlockerTile> OnQuickSandTileDestroyed;

    public override void InitComponent()
    {
        base.InitComponent();

        AbstractBlockerRenderer blockerRenderer = GetBlockerRenderer();
        if (blockerRenderer != null)
        {
            // Renderer parameters: total layers, regrow cap, layers that never regrow, owner.
            blockerRenderer.Init(NumLayers, maxRegenLayers, finishRegenAt, this);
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

    protected override void TileDestroy(bool useEffect, bool usePoints = true, bool useSound = true, bool useBulkFxSound = true)
    {
        if (NumLayers <= 0)
        {
            AbstractBlockerRenderer blockerRenderer = GetBlockerRenderer();
            if (blockerRenderer != null)
            {
                blockerRenderer.HitBlocker();
            }

            if (OnQuickSandTileDestroyed != null)
            {
                OnQuickSandTileDestroyed(this);
            }
        }

        base.TileDestroy(useEffect, usePoints, useSound, useBulkFxSound);
    }
}
