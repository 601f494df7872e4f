using System;
using UnityEngine;
using ElmeNex.Core.Utils;

public class PipeSpawnerTileAISearch : NormalTileAISearch {

    public PipeSpawnerTileAISearch() : base() {
    }

    /// <summary>
    /// Finds pipe spawner tiles with no color filter; the argument order must match the one
    /// FindLogic uses.
    /// </summary>
    protected override AbstractAction.AbstractActionData.TileSpawnInfo GetDefaultTileInfo() {
        // Order of elements returned need to be thesame that FindLogic Action

        int pipeSpawnerTileType = Singleton<Match3Manager>.Instance.tileTypeAsset.GetTileByName("PipeSpawner");

        return new AbstractAction.AbstractActionData.TileSpawnInfo(pipeSpawnerTileType, false, -1, false, false, false, false);
    }
}
