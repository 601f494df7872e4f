/*
 * Resolves a combination at one board cell: it reads the tile there from the shared Match3Manager
 * board, instantiates the effect prefab that matches the tile's type and launches it on that tile.
 * CombineAt returns true only when an effect was launched. An invalid position, an empty cell or
 * an unhandled tile type returns false and changes nothing.
 */
using System;
using UnityEngine;
using ElmeNex.Core.Utils;
using ObnoNex.AppManager;

public class Bomb_CombinationLauncher : AbstractCombinationLauncher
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
				DestroyEffect coloredBombDestroyEffect = null;
				
				switch(tile.tileType)
				{
				case TileData.TILE_TYPE_COLORBOMB:
					
					coloredBombDestroyEffect = ((GameObject)Instantiate(combinedWithColorBomb.gameObject)).GetComponent<DestroyEffect>();
					// Random.Range with int bounds excludes the upper limit, so with
					// maximumNumBoardColors of 5 the color bomb gets a color from 1 to 5 before
					// the effect launches.
					tile.tileColor = UnityEngine.Random.Range(1, Singleton<Match3Manager>.Instance
					                                          .ActiveBoard.boardRenderer.maximumNumBoardColors + 1);
					coloredBombDestroyEffect.InitAndLaunchEffect(tile, true);
					isCollapsed = true;
					
					break;
				case TileData.TILE_TYPE_CRYSTALBOMB:
					
					int tileColor = UnityEngine.Random.Range(1, Singleton<Match3Manager>.Instance
						.ActiveBoard.boardRenderer.maximumNumBoardColors + 1);
					
					// A bomb tile is spawned with a random color and put in the crystal bomb's
					// board piece, then linked as theOtherTileSwitched. Its own destroy effect and
					// time-bomb spawning are turned off before the effect is launched on the
					// original tile.
					tile.theOtherTileSwitched = Singleton<Match3Manager>.Instance.ActiveBoard.boardRenderer.
						SpawnSpecificTile(TileData.TILE_TYPE_BOMB, tileColor, false);
					tile.theOtherTileSwitched.BoardPiece = tile.BoardPiece;
					tile.theOtherTileSwitched.destroyedBy = "Fake";
					tile.theOtherTileSwitched.useDestroyEffect = false;
					(tile.theOtherTileSwitched as BombTile).spawnTimeBomb = false;
					coloredBombDestroyEffect = ((GameObject)Instantiate(combinedWithCrystalBomb.gameObject)).GetComponent<DestroyEffect>();
					coloredBombDestroyEffect.InitAndLaunchEffect(tile, true);
					isCollapsed = true;
					
					break;
				case TileData.TILE_TYPE_BOMB:
					
					coloredBombDestroyEffect = ((GameObject)Instantiate(combinedWithBomb.gameObject)).GetComponent<DestroyEffect>();
					coloredBombDestroyEffect.InitAndLaunchEffect(tile, true);
					isCollapsed = true;
					
					break;
				case TileData.TILE_TYPE_VERTICAL_ARROW:
				case TileData.TILE_TYPE_HORIZONTAL_ARROW:
					
					coloredBombDestroyEffect = ((GameObject)Instantiate(combinedWithDirectional.gameObject)).GetComponent<DestroyEffect>();
					coloredBombDestroyEffect.InitAndLaunchEffect(tile, true);
					isCollapsed = true;
					
					break;
				}
			}
		}
		
		return isCollapsed;
	}
}
