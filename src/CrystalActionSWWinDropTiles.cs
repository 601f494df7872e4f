/*
 * Picks crystal-bomb targets for a board with droppers and narrows every candidate group to the
 * first targetable tile below the lowest dropper. GetGoalTargets scans the board once, collecting
 * dropper pieces and trigger tiles. GetDropPieceNearestToBottom keeps only the lowest dropper, and
 * GetBottomTileToDropper walks down that dropper's column to the first eligible tile.
 * FilterForDropMode then intersects each generic group and the trigger group with that result, so
 * a returned group can only contain that one tile or be empty.
 */
using UnityEngine;
using ElmeNex.Core.Utils;
using System.Collections.Generic;
using System.Linq;

public class CrystalActionSWWinDropTiles : AbstractActionForCrystalBomb
{
	public override void GetGoalTargets(object condition, AbstractTile ownerTile, ref List<List<AbstractTile>> candidates)
	{
		// The caller's list is replaced, not appended to, so anything it held before is dropped.
		candidates = new List<List<AbstractTile>>();

		// We recover the board
		BoardData boardData = Singleton<Match3Manager>.Instance.boardData;
		// These pooled lists are handed back to the pool at the end of the method.
		List<AbstractTile> bottomTileToDropper = GenericListPool<AbstractTile>.GetList();
		List<AbstractBoardPiece> dropTilesPieces = GenericListPool<AbstractBoardPiece>.GetList();
		List<AbstractTile> triggerList = GenericListPool<AbstractTile>.GetList();

		// The normal target
		AbstractTile normalTile = null;

		// Things to calculate
		for (int col = 0; col < boardData.numColumns; col++)
		{
			for (int row = 0; row < boardData.numRows; row++)
			{
				// Dropper with tile
				if (boardData[row, col] != null && boardData[row, col].Tile != null && Singleton<Match3Manager>.Instance.tileTypeAsset.GetTileFamily(boardData[row, col].Tile.tileType) == "Dropper")
					dropTilesPieces.Add(boardData[row, col]);

				// Valid candidate
				if (!IsValidTarget(boardData[row, col]))
					continue;

				// We search for a trigger first, we have priority.
				normalTile = GetTrigger(boardData[row, col], true);
				// The true flag is passed to GetTrigger, and only triggers are kept here; cells
				// without a trigger add nothing.
				if (normalTile != null)
				{
					triggerList.Add(normalTile);
				}
			}
		}

		// Get the order 
		bottomTileToDropper = GetBottomTileToDropper(GetDropPieceNearestToBottom(dropTilesPieces));

		List<List<AbstractTile>> bufferList = new List<List<AbstractTile>>();

		// Generic groups are added in the base class's order and the trigger group is appended
		// last, each filtered the same way.
		GetGenericTargets(ref bufferList);
		foreach (List<AbstractTile> v in bufferList)
			candidates.Add(FilterForDropMode(v, bottomTileToDropper));

		// Triggers
		candidates.Add(FilterForDropMode(triggerList, bottomTileToDropper));

		// Recycle buffers
		GenericListPool<AbstractTile>.RecycleList(bottomTileToDropper);
		GenericListPool<AbstractBoardPiece>.RecycleList(dropTilesPieces);
		GenericListPool<AbstractTile>.RecycleList(triggerList);
	}

	/// <summary>
	/// Returns at most one piece, the dropper with the greatest row. Ties keep the first one seen,
	/// and the scan is column by column, so droppers at (2,5), (4,1) and (4,3) give (4,1).
	/// </summary>
	List<AbstractBoardPiece> GetDropPieceNearestToBottom(List<AbstractBoardPiece> dropTilesPieces)
	{
		// Get all dropper to clone the original
		List<AbstractBoardPiece> bottomPiecesToDropper = new List<AbstractBoardPiece>(dropTilesPieces);
		// Starting at -1 means any piece in row 0 or below replaces it.
		int maxRow = -1;
		AbstractBoardPiece nearestPieceToBottom = null;

		foreach (AbstractBoardPiece v in bottomPiecesToDropper)
		{
			if (v.BoardPosition.row > maxRow)
			{
				nearestPieceToBottom = v;
				maxRow = v.BoardPosition.row;
			}
		}

		// With no droppers this returns an empty list, which makes every filtered group empty.
		if (nearestPieceToBottom == null)
			return new List<AbstractBoardPiece>();

		return new List<AbstractBoardPiece> { nearestPieceToBottom };
	}

	List<AbstractTile> GetBottomTileToDropper(List<AbstractBoardPiece> bottomPiecesToDropper)
	{
		BoardData boardData = Singleton<Match3Manager>.Instance.boardData;
		int colBelow = 0;
		List<AbstractTile> candidates = new List<AbstractTile>();

		// Pieces with no tile, or whose DropTile gravity does not affect gravity, add no target.
		for (int i = 0; i < bottomPiecesToDropper.Count; i++)
		{
			// Check if it's a dropper and has tile
			if (bottomPiecesToDropper[i].Tile == null || !(bottomPiecesToDropper[i].Tile as DropTile).gravity.AffectsGravity)
				continue;

			// Getting the col,row of the tile under the dropper
			colBelow = bottomPiecesToDropper[i].BoardPosition.col;

			// Scans the rows after the dropper's row in the same column, nearest first.
			for (int j = bottomPiecesToDropper[i].BoardPosition.row + 1; j < boardData.numRows; j++)
			{
				// The tile must exist, be targetable and destructible, not be destroying or
				// moving, and not be in the matches found last.
				if (boardData[j, colBelow] != null && boardData[j, colBelow].Tile != null && !boardData[j, colBelow].Tile.cantBeTarget && !boardData[j, colBelow].Tile.isDestroying && boardData[j, colBelow].Tile.isDestructible && !boardData[j, colBelow].Tile.IsMoving && !Singleton<Match3Manager>.Instance.logic.matchesFinder.lastFoundMatches.Contains(boardData[j, colBelow].Tile))
				{
					candidates.Add(boardData[j, bottomPiecesToDropper[i].BoardPosition.col].Tile);
					// Stopping here keeps only the first eligible tile for each dropper.
					break;
				}
			}
		}

		return candidates;
	}

	/// <summary>
	/// Keeps the items of list that also appear in filterList, in list's order, in a new list; for
	/// list [A,B,C] and filter [B] the result is [B].
	/// </summary>
	List<AbstractTile> FilterForDropMode(List<AbstractTile> list, List<AbstractTile> filterList)
	{
		List<AbstractTile> filtered = new List<AbstractTile>();

		foreach (AbstractTile v in list)
		{
			if (filterList.Contains(v))
				filtered.Add(v);
		}

		return filtered;
	}
}
