using System;
using UnityEngine;
using ElmeNex.Core.Utils;

public class QuickSandAISearch : NormalTileAISearch {

    public QuickSandAISearch() : base() {
    }

    /// <summary>
    /// Color 0 with color matching off, so QuickSand tiles match whatever their color.
    /// </summary>
    protected override AbstractAction.AbstractActionData.TileSpawnInfo GetDefaultTileInfo() {
        // Order of elements returned need to be thesame that FindLogic Action
        int QuickSandTileType = Singleton<Match3Manager>.Instance.tileTypeAsset.GetTileByName("QuickSand");
        return new AbstractAction.AbstractActionData.TileSpawnInfo(QuickSandTileType, false, 0, false, false, false, false);
    }
}
