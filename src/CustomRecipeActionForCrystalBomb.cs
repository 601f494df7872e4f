/*
 * Two crystal-bomb customizations. The search class returns a piece's tile from
 * GetTilesBeforeNormalTiles only when that tile's family is "Mission", and never returns a tile
 * from GetTilesBeforeBlockerTiles. The recipe action collects the valid tiles that match the tile
 * pairs of the registered collect-tiles controllers and returns them as a single candidate group.
 */
using UnityEngine;
using ElmeNex.Core.Utils;
using System.Collections.Generic;

public class CustomSearchForCrystalBombFindMissionTile : AbstractCustomSearchForCrystalBomb
{
    public override AbstractTile GetTilesBeforeBlockerTiles(AbstractBoardPiece tile)
    {
        return null;
    }

    public override AbstractTile GetTilesBeforeNormalTiles(AbstractBoardPiece piece)
    {
        // Reads piece.Tile directly, so this expects a piece that holds a tile.
        if (Singleton<Match3Manager>.Instance.tileTypeAsset.GetTileFamily(piece.Tile.tileType) == "Mission")
            return piece.Tile;
        
        return null;
    }
}

public class CustomRecipeActionForCrystalBomb : AbstractCustomActionForCrystalBomb
{
    public override List<List<AbstractTile>> GetCustomTargets()
    {
        // Returns null rather than an empty list when the manager is unavailable.
        if (!Singleton<Match3Manager>.IsInstanceValid)
            return null;

        BoardData boardData = Singleton<Match3Manager>.Instance.boardData;
        List<List<AbstractTile>> returnValue = new List<List<AbstractTile>>();
        List<DestroyTilesPair> toDestroyTilesList = new List<DestroyTilesPair>();
        List<AbstractTile> finalList = new List<AbstractTile>();

        // Takes the tile pair of each registered collect controller as a match rule.
        foreach (CollectTilesActionController collectActionController in CollectTilesActionController.allCollectTilesActionController)
            toDestroyTilesList.Add(collectActionController.tilePair);

        for (int col = 0; col < boardData.numColumns; col++)
        {
            for (int row = 0; row < boardData.numRows; row++)
            {
                // Initial checks
                if (boardData[row, col] == null || boardData[row, col].Tile == null || !IsValidTarget(boardData[row, col].Tile))
                    continue;

                // A colour rule needs the same colour and a non-trigger tile; a type rule needs
                // the same tile type, triggers included.
                foreach (DestroyTilesPair v in toDestroyTilesList)
                {
                    if (v.isByColor)
                    {
                        if (boardData[row, col].Tile.tileColor == v.tileColor && !boardData[row, col].Tile.isTrigger)
                        {
                            finalList.Add(boardData[row, col].Tile);
                            continue;
                        }
                    }
                    else
                    {
                        if (boardData[row, col].Tile.tileType == v.tileType)
                        {
                            finalList.Add(boardData[row, col].Tile);
                            continue;
                        }
                    }
                }
            }
        }

        // All matches go into one group, so a valid manager always yields exactly one list,
        // possibly empty.
        returnValue.Add(finalList);
        return returnValue;
    }

    /// <summary>
    /// Unlike the targeting checks on pieces, this also rejects broken tiles.
    /// </summary>
    bool IsValidTarget(AbstractTile tile)
    {
        return tile != null && tile.isDestructible && !tile.isDestroying && !tile.isBroken && !tile.cantBeTarget;
    }
}
