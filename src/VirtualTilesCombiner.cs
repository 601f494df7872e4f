/*
 * Combines a virtual special tile with the trigger tile on a board piece. The requested special
 * tile is spawned on the same cell, and the two tiles are linked as a switched pair. The pair is
 * then handed to the combined-triggers controller, which prepares it and starts its destruction.
 * Returns true only when the piece holds a TriggerTile and the type is a bomb, rocket bomb, row,
 * column or color bomb.
 */
using UnityEngine;
using ElmeNex.Core.Utils;

public class VirtualTilesCombiner {

	public static bool CombineWithVirtualTile(AbstractBoardPiece boardPiece, int tileType, int tileColor)
	{
		// A boxed int is never null, so this overload always uses the given color.
		return CombineWithVirtualTile(boardPiece, tileType, new object[] { tileColor });
	}
	public static bool CombineWithVirtualTile(AbstractBoardPiece boardPiece, int tileType, object[] parameters)
	{
		bool combined = false;

		if (boardPiece != null)
		{

			var secondTile = boardPiece.Tile;
			if (secondTile is TriggerTile)
			{
				AbstractTile newTile = null;
				// Without a color parameter, a random generic color comes from the probabilistic
				// spawn controller.
				int tileColor = (parameters != null && parameters[0] != null ? (int)parameters[0] : RuleEntry.genericColors[Singleton<Match3Manager>.Instance.probabilisticSpawnController.GetRandomTileColor()]);

				if (tileType == (int)RuleEntry.SpecialTiles.BOMB)
				{
					newTile = Singleton<Match3Manager>.Instance.ActiveBoard.boardRenderer.SpawnSpecificTileAt(new BoardCoord(boardPiece.BoardPosition.row, boardPiece.BoardPosition.col), (int)RuleEntry.SpecialTiles.BOMB, tileColor, false);
					(newTile as BombTile).spawnTimeBomb = false;
					// When the existing tile is also a bomb, a COLOR_BURST is spawned on the same
					// cell as well. Its instance is not kept.
					if (secondTile.tileType == (int)RuleEntry.SpecialTiles.BOMB)
					{
						Singleton<Match3Manager>.Instance.ActiveBoard.boardRenderer.SpawnSpecificTileAt(new BoardCoord(boardPiece.BoardPosition.row, boardPiece.BoardPosition.col), (int)RuleEntry.SpecialTiles.COLOR_BURST, tileColor, false);
					}

					combined = true;
				}
				else if (tileType == (int)RuleEntry.SpecialTiles.ROCKET_BOMB)
				{
					newTile = Singleton<Match3Manager>.Instance.ActiveBoard.boardRenderer.SpawnSpecificTileAt(new BoardCoord(boardPiece.BoardPosition.row, boardPiece.BoardPosition.col), (int)RuleEntry.SpecialTiles.ROCKET_BOMB, tileColor, false);
					(newTile as CrystalBombTile).useDestroyEffect = false;
					combined = true;
				}
				else if (tileType == (int)RuleEntry.SpecialTiles.COLUMN || tileType == (int)RuleEntry.SpecialTiles.ROW)
				{
					newTile = Singleton<Match3Manager>.Instance.ActiveBoard.boardRenderer.SpawnSpecificTileAt(new BoardCoord(boardPiece.BoardPosition.row, boardPiece.BoardPosition.col), tileType, tileColor, false);
					combined = true;
				}
				else if (tileType == (int)RuleEntry.SpecialTiles.COLOR_BOMB)
				{
					newTile = Singleton<Match3Manager>.Instance.ActiveBoard.boardRenderer.SpawnSpecificTileAt(new BoardCoord(boardPiece.BoardPosition.row, boardPiece.BoardPosition.col), (int)RuleEntry.SpecialTiles.COLOR_BOMB, tileColor, false);
					(newTile as ColorBombTile).isTriggerCombined = true;
					combined = true;
				}
				else
				{
					newTile = null;
				}

				// Both tiles stop switching, stop being affected by gravity and point at each
				// other, so they form a pair with the existing tile tapped first by default.
				secondTile.isTileSwitching = false;
				secondTile.wasTappedFirst = true;
				secondTile.gravity.AffectsGravity = false;
				secondTile.theOtherTileSwitched = newTile;


				if (secondTile is BombTile)
				{
					(secondTile as BombTile).spawnTimeBomb = false;
				}
				if (secondTile is CrystalBombTile)
				{
					(secondTile as CrystalBombTile).useDestroyEffect = false;
				}

				if (secondTile is ColorBombTile)
				{
					(secondTile as ColorBombTile).isTriggerCombined = true;
					// An existing color bomb is flagged as trigger-combined and destroyed at once.
					secondTile.Destroy(true, true, true, true);
				}

				newTile.isTileSwitching = false;
				newTile.gravity.AffectsGravity = false;
				newTile.theOtherTileSwitched = secondTile;


				// The swap rules run in order, and the last match wins. An existing bomb with a
				// new row, column or CrystalBombTile puts the new tile first. An existing row or
				// column with a new CrystalBombTile also puts the new tile first. A new
				// ColorBombTile always goes first and is destroyed at once. Example: an existing
				// row tile plus a virtual rocket bomb makes the new CrystalBombTile firstTapped.
				var firstTapped = secondTile;
				var theOtherTile = newTile;

				if (secondTile is BombTile)
				{
					if (newTile is RowDestroyTile || newTile is ColumnDestroyTile)
					{
						firstTapped = newTile;
						theOtherTile = secondTile;
					}
				}

				if (secondTile is BombTile && newTile is CrystalBombTile)
				{
					firstTapped = newTile;
					theOtherTile = secondTile;
				}

				if (secondTile is RowDestroyTile || secondTile is ColumnDestroyTile)
				{
					if (newTile is CrystalBombTile)
					{
						firstTapped = newTile;
						theOtherTile = secondTile;
					}
				}

				if (newTile is ColorBombTile)
				{
					firstTapped = newTile;
					theOtherTile = secondTile;
					newTile.Destroy(true, true, true, true);
				}
				// The pair is prepared first, then destruction starts, with firstTapped and
				// theOtherTile in the order chosen above.
				Singleton<Match3Manager>.Instance.triggersCombinedController.PrepareCombinedTriggerTiles(firstTapped, theOtherTile);
				Singleton<Match3Manager>.Instance.triggersCombinedController.StartDestroyForTriggerTiles(firstTapped, theOtherTile);

			}
		}
		return combined;
	}

}
