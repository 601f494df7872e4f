/*
 * Chooses crystal-bomb targets in battle mode, preferring tiles on pieces owned by the side whose
 * turn it is not. GetGoalTargets scans the board, sorting each valid cell into a trigger or normal
 * tile and gathering the tiles on battle pieces by owner. IsEnemyTurn decides which owner list to
 * favour, FilterForBattleMode narrows the trigger and normal lists with fallbacks, and both are
 * appended to candidates with triggers first. When the opposing side owns any pieces, the pieces
 * under the first non-empty list are also passed to TriggerOnTargettingPiecesAndNotTiles together
 * with the owner tile.
 */
using UnityEngine;
using System.Collections.Generic;
using ElmeNex.Core.Utils;

public class CrystalActionWinBattleMode : AbstractActionForCrystalBomb
{
	public override void GetGoalTargets(object condition, AbstractTile ownerTile, ref List<List<AbstractTile>> candidates)
	{
		// Returns before touching candidates, so the caller's list stays as it was; otherwise two
		// groups are appended to it.
		if (!Singleton<Match3Manager>.IsInstanceValid)
			return;

		BoardData boardData = Singleton<Match3Manager>.Instance.boardData;
		List<AbstractTile> playerTiles = new List<AbstractTile>();
		List<AbstractTile> enemyTiles = new List<AbstractTile>();
		List<AbstractTile> noneTiles = new List<AbstractTile>();
		List<AbstractTile> triggerList = new List<AbstractTile>();
		List<AbstractTile> normalList = new List<AbstractTile>();

		AbstractTile normalTile = null;
		List<AbstractBoardPiece> pieces = new List<AbstractBoardPiece>();

		// Things to calculate
		for (int col = 0; col < boardData.numColumns; col++)
		{
			for (int row = 0; row < boardData.numRows; row++)
			{
				// Battle piece with tile
				if (boardData[row, col] != null && boardData[row, col].Tile != null && boardData[row, col] is BattleBoardPiece)
					pieces.Add(boardData[row, col]);

				// Valid candidate
				if (!IsValidTarget(boardData[row, col]))
					continue;

				// We search for a trigger first, we have priority.
				normalTile = GetTrigger(boardData[row, col], false);
				// A trigger wins over a normal tile, so each cell adds at most one tile to one of
				// the two lists.
				if (normalTile != null)
				{
					triggerList.Add(normalTile);
				}
				else
				{
					// We try to get a normal tile
					normalTile = GetNormal(boardData[row, col]);

					// No triggers found
					if (normalTile != null)
					{
						normalList.Add(normalTile);

					}
				}
			}
		}

		// Only pieces with one of the three listed owners are sorted; any other owner value is
		// ignored.
		foreach (BattleBoardPiece v in pieces)
		{
			if (v.ownedBy == BattleBoardPiece.PieceOwnedBy.enemy)
				enemyTiles.Add(v.Tile);
			else if (v.ownedBy == BattleBoardPiece.PieceOwnedBy.player)
				playerTiles.Add(v.Tile);
			else if (v.ownedBy == BattleBoardPiece.PieceOwnedBy.none)
				noneTiles.Add(v.Tile);
		}

		// On the enemy's turn player-owned tiles are favoured, otherwise enemy-owned tiles;
		// neutral tiles are the second choice in both cases.
		if (IsEnemyTurn())
		{
			triggerList = FilterForBattleMode(triggerList, playerTiles, noneTiles);
			normalList = FilterForBattleMode(normalList, playerTiles, noneTiles);

			candidates.Add(triggerList);
			candidates.Add(normalList);

			// Pieces are reported only if the opponent owns at least one; the trigger list is used
			// first and the normal list only when no triggers remain.
			if (playerTiles.Count > 0)
			{
				if (triggerList.Count > 0)
					TriggerOnTargettingPiecesAndNotTiles(GetPiecesForTileList(triggerList), ownerTile);
				else if (normalList.Count > 0)
					TriggerOnTargettingPiecesAndNotTiles(GetPiecesForTileList(normalList), ownerTile);
			}
		}
		else
		{
			triggerList = FilterForBattleMode(triggerList, enemyTiles, noneTiles);
			normalList = FilterForBattleMode(normalList, enemyTiles, noneTiles);

			candidates.Add(triggerList);
			candidates.Add(normalList);

			if (enemyTiles.Count > 0)
			{
				if (triggerList.Count > 0)
					TriggerOnTargettingPiecesAndNotTiles(GetPiecesForTileList(triggerList), ownerTile);
				else if (normalList.Count > 0)
					TriggerOnTargettingPiecesAndNotTiles(GetPiecesForTileList(normalList), ownerTile);
			}
		}
	}

	/// <summary>
	/// True when any BattleController on the active board is in the enemy turn; with no
	/// BattleController it returns false and the player's side is assumed.
	/// </summary>
	bool IsEnemyTurn()
	{
		foreach (AbstractBoardController v in Singleton<Match3Manager>.Instance.ActiveBoard.abstractBoardControllers)
		{
			if (v is BattleController && (v as BattleController).turn == BattleController.TurnStates.enemyTurn)
				return true;
		}

		return false;
	}

	/// <summary>
	/// Filters in three steps: tiles in filterList, then if none match, tiles in secondFilterList,
	/// then if still none, the original list itself. For list [A,B] with filterList [] and
	/// secondFilterList [B] the result is [B]; an empty list is returned unchanged.
	/// </summary>
	List<AbstractTile> FilterForBattleMode(List<AbstractTile> list, List<AbstractTile> filterList, List<AbstractTile> secondFilterList)
	{
		if (list.Count == 0)
			return list;

		List<AbstractTile> filtered = new List<AbstractTile>();

		foreach (AbstractTile v in list)
		{
			if (filterList.Contains(v))
				filtered.Add(v);
		}

		if (filtered.Count == 0)
		{
			foreach (AbstractTile v in list)
			{
				if (secondFilterList.Contains(v))
					filtered.Add(v);
			}
		}

		if (filtered.Count == 0)
			filtered = list;

		return filtered;
	}

	/// <summary>
	/// Maps tiles to their board pieces in the same order, skipping tiles that have no piece.
	/// </summary>
	List<AbstractBoardPiece> GetPiecesForTileList(List<AbstractTile> list)
	{
		List<AbstractBoardPiece> output = new List<AbstractBoardPiece>();

		foreach (AbstractTile v in list)
		{
			if (v.BoardPiece != null)
				output.Add(v.BoardPiece);
		}

		return output;
	}
}
