/*
 * Resolves a combination at one board cell for directional pieces: it finds the tile at the
 * position, picks the effect prefab by that tile's type and launches it on the tile. In every case
 * except the color bomb, it first spawns a vertical arrow, puts it in the tile's board piece and
 * links it as theOtherTileSwitched. CombineAt returns true only when an effect was launched.
 */
using System;
using UnityEngine;
using ElmeNex.Core.Utils;

public class Directional_CombinationLauncher : AbstractCombinationLauncher
{
    public override bool CombineAt(int row, int col)
    {
        bool isCollapsed = false;

        BoardData boardData = Singleton<Match3Manager>.Instance.boardData;

        if (boardData != null && boardData.IsValidPos(row, col))
        {
            AbstractBoardPiece boardPiece = boardData[row, col];

            if (boardPiece != null && boardPiece.Tile != null)
            {
                AbstractTile tile = boardPiece.Tile;
                DestroyEffect arrowDestroyEffect = null;
                // One color from 1 to maximumNumBoardColors is rolled here, since Random.Range
                // leaves out the upper bound, and all the arrow spawns below share it. The color
                // bomb case rolls its own color.
                int randomTileColor = UnityEngine.Random.Range(1, Singleton<Match3Manager>.Instance.
                    ActiveBoard.boardRenderer.maximumNumBoardColors + 1);

                switch (tile.tileType)
                {
                    case TileData.TILE_TYPE_COLORBOMB:

                        arrowDestroyEffect = ((GameObject)Instantiate(combinedWithColorBomb.gameObject)).GetComponent<DestroyEffect>();
                        tile.tileColor = UnityEngine.Random.Range(1, Singleton<Match3Manager>.Instance
                            .ActiveBoard.boardRenderer.maximumNumBoardColors + 1);
                        arrowDestroyEffect.InitAndLaunchEffect(tile, true);
                        isCollapsed = true;

                        break;
                    case TileData.TILE_TYPE_CRYSTALBOMB:

                        // Only this case marks the spawned arrow with destroyedBy "Fake" and turns
                        // off its destroy effect. The bomb and arrow cases leave those fields as
                        // the arrow was spawned.
                        tile.theOtherTileSwitched = Singleton<Match3Manager>.Instance.ActiveBoard.boardRenderer.
                            SpawnSpecificTile(TileData.TILE_TYPE_VERTICAL_ARROW, randomTileColor, false);
                        tile.theOtherTileSwitched.BoardPiece = tile.BoardPiece;
                        tile.theOtherTileSwitched.destroyedBy = "Fake";
                        tile.theOtherTileSwitched.useDestroyEffect = false;
                        arrowDestroyEffect = ((GameObject)Instantiate(combinedWithCrystalBomb.gameObject)).GetComponent<DestroyEffect>();
                        arrowDestroyEffect.InitAndLaunchEffect(tile, true);
                        isCollapsed = true;
                        break;
                    // The spawned arrow is tied to the bomb's board piece before the bomb
                    // combination effect launches on the original tile.
                    case TileData.TILE_TYPE_BOMB:

                        tile.theOtherTileSwitched = Singleton<Match3Manager>.Instance.ActiveBoard.boardRenderer.
                            SpawnSpecificTile(TileData.TILE_TYPE_VERTICAL_ARROW, randomTileColor, false);
                        tile.theOtherTileSwitched.BoardPiece = tile.BoardPiece;
                        arrowDestroyEffect = ((GameObject)Instantiate(combinedWithBomb.gameObject)).GetComponent<DestroyEffect>();
                        arrowDestroyEffect.InitAndLaunchEffect(tile, true);
                        isCollapsed = true;

                        break;
                    // Both arrow orientations share this branch, and the spawned companion is a
                    // vertical arrow either way.
                    case TileData.TILE_TYPE_VERTICAL_ARROW:
                    case TileData.TILE_TYPE_HORIZONTAL_ARROW:

                        tile.theOtherTileSwitched = Singleton<Match3Manager>.Instance.ActiveBoard.boardRenderer.
                            SpawnSpecificTile(TileData.TILE_TYPE_VERTICAL_ARROW, randomTileColor, false);
                        tile.theOtherTileSwitched.BoardPiece = tile.BoardPiece;

                        arrowDestroyEffect = ((GameObject)Instantiate(combinedWithDirectional.gameObject)).GetComponent<DestroyEffect>();
                        arrowDestroyEffect.InitAndLaunchEffect(tile, true);
                        isCollapsed = true;

                        break;
                }
            }
        }

        // False here means the position was invalid, the cell was empty or the tile type was not
        // handled.
        return isCollapsed;
    }
}
