/*
 * Makes the normal tile search look for pipe tiles by default, matching by color with the color
 * index registered under the same "Pipe" name.
 */
using UnityEngine;
using ElmeNex.Core.Utils;

public class PipeTileAISearch : NormalTileAISearch {

    public PipeTileAISearch() : base() {
    }

    protected override AbstractAction.AbstractActionData.TileSpawnInfo GetDefaultTileInfo() {

        int pipeTileType = Singleton<Match3Manager>.Instance.tileTypeAsset.GetTileByName("Pipe");

        int pipeTileColor = Singleton<Match3Manager>.Instance.colorsAsset.GetIndex("Pipe");

        return new AbstractAction.AbstractActionData.TileSpawnInfo(pipeTileType, true, pipeTileColor, false, false, false, false);
    }
}
