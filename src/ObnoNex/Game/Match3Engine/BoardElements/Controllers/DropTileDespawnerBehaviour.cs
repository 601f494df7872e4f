using System;
using ElmeNex.Core.Utils;
using UnityEngine;

/// <summary>
/// On a board piece where drop tiles leave the board (usually the bottom row): a drop tile that
/// rests on it once the board settles is collected (OnDropTileCollected) and taken off the board,
/// so the tiles above fall.
/// </summary>
public class DropTileDespawnerBehaviour : MonoBehaviour
{
	public static event Action<AbstractTile> OnDropTileCollected;

	private AbstractBoardPiece piece;

	private void Awake()
	{
		piece = GetComponent<AbstractBoardPiece>();
	}

	public static bool IsDropTile(AbstractTile tile)
	{
		return tile is DropTile || (tile != null && tile.tileType == TileType.Drop);
	}

	private void Update()
	{
		if (piece == null || !Singleton<Match3Manager>.IsInstanceValid || Match3Manager.Instance.logic == null || !Match3Manager.Instance.logic.IsBoardStable
			|| !Match3Manager.Instance.logic.isMatch3EngineGameStarted || Match3Manager.Instance.ActiveBoard == null || piece.Board != Match3Manager.Instance.ActiveBoard)
		{
			return;
		}

		AbstractTile tile = piece.Tile;
		if (!IsDropTile(tile) || tile.IsMoving || tile.isDestroying)
		{
			return;
		}

		Collect(tile);
	}

	private void Collect(AbstractTile tile)
	{
		piece.RemoveTile();
		if (OnDropTileCollected != null)
		{
			OnDropTileCollected(tile);
		}
		tile.DestroyGameObject();

		// The empty piece gets refilled from above.
		Match3Manager.Instance.logic.IsBoardStable = false;
		Match3Manager.Instance.logic.TryCheckStableBoard();
	}
}
