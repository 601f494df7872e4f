/*
 * Reuses the normal tile search and only swaps its default tile spawn info for Blocker.
 */
using UnityEngine;

public class BlockerTileAISearch : NormalTileAISearch
{
    protected override AbstractAction.AbstractActionData.TileSpawnInfo GetDefaultTileInfo()
    {
        return new AbstractAction.AbstractActionData.TileSpawnInfo("Blocker", false, false, false);
    }
}
