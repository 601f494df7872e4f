/*
 * Defaults to searching trigger tiles, but once a tileInfo has been set, GetDefaultTileInfo
 * returns that instead of building a new one.
 */
using UnityEngine;
using ElmeNex.Core.Utils;
using ObnoNex.Utils;

public class TriggerTileAISearch : NormalTileAISearch {

    public TriggerTileAISearch() : base() {
    }

    protected override AbstractAction.AbstractActionData.TileSpawnInfo GetDefaultTileInfo() {

        if (tileInfo == null) {
            return new AbstractAction.AbstractActionData.TileSpawnInfo("Trigger", false, false, true);

        } else {
            return tileInfo;
        }
    }
}
