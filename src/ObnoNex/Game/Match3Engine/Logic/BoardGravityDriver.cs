using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Runs gravity on the board being played, once a frame: empty spawner pieces get a new tile
/// dropped from above, resting tiles start falling when the piece below frees up, and falling
/// tiles move, land and go on or stop (TileGravityController does the work of each tile). Lower
/// tiles go first so they reserve the pieces below before the tiles above them.
/// </summary>
public class BoardGravityDriver
{
	private readonly List<TileGravityController> ordered = new List<TileGravityController>();

	/// <summary>
	/// True while some tile is falling.
	/// </summary>
	public bool HasActiveGravity { get; private set; }

	/// <summary>
	/// True when the last step moved or spawned something.
	/// </summary>
	public bool ChangedInLastStep { get; private set; }

	public void Step(BoardData data, Match3BoardRenderer boardRenderer)
	{
		if (data == null)
		{
			return;
		}

		ChangedInLastStep = SpawnNewTiles(data, boardRenderer);

		ordered.Clear();
		foreach (TileGravityController gravity in TileGravityController.allTileGravityControllers)
		{
			if (gravity != null && gravity.abstractTile != null && gravity.isActiveAndEnabled && BelongsToBoard(gravity, data))
			{
				ordered.Add(gravity);
			}
		}
		ordered.Sort(CompareByDepth);

		bool active = false;
		foreach (TileGravityController gravity in ordered)
		{
			if (gravity == null || gravity.abstractTile == null)
			{
				continue;
			}
			if (!gravity.hasActiveGravity)
			{
				if (gravity.abstractTile.isDestroying || gravity.abstractTile.IsMatched)
				{
					continue;
				}
				gravity.PassiveGravityStartMoving();
				if (!gravity.hasActiveGravity)
				{
					continue;
				}
				gravity.ActiveGravityInit();
			}

			gravity.ActiveGravityMove();
			gravity.ActiveGravityBoardPieceUpdater();
			if (gravity.hasActiveGravity)
			{
				gravity.ActiveGravityCheckStop();
			}
			active |= gravity.hasActiveGravity;
			ChangedInLastStep = true;
		}
		HasActiveGravity = active;

		// Pieces freed by the tiles that moved are refilled at once.
		ChangedInLastStep |= SpawnNewTiles(data, boardRenderer);
	}

	/// <summary>
	/// Tiles on a piece of this board, or spawned toward one.
	/// </summary>
	private static bool BelongsToBoard(TileGravityController gravity, BoardData data)
	{
		AbstractBoardPiece piece = TargetPiece(gravity);
		return piece != null && piece.BoardPosition.IsValid && data[piece.BoardPosition] == piece;
	}

	/// <summary>
	/// The piece the tile is on, else the one it is falling to (a just spawned tile).
	/// </summary>
	private static Match3BoardPiece TargetPiece(TileGravityController gravity)
	{
		Match3BoardPiece piece = gravity.abstractTile.BoardPiece as Match3BoardPiece;
		if (piece == null)
		{
			piece = gravity.toSpawnToPiece != null ? gravity.toSpawnToPiece : gravity.GetDestinationPiece();
		}
		return piece;
	}

	/// <summary>
	/// Deeper along gravity first: the lowest rows for downward gravity.
	/// </summary>
	private static int CompareByDepth(TileGravityController a, TileGravityController b)
	{
		return Depth(b).CompareTo(Depth(a));
	}

	private static int Depth(TileGravityController gravity)
	{
		Match3BoardPiece piece = TargetPiece(gravity);
		int offset = gravity.abstractTile.BoardPiece == null ? -1 : 0;
		if (piece == null)
		{
			return int.MinValue;
		}
		switch (piece.gravityDirection)
		{
			case Match3BoardPiece.TileGravityDirection.Top:
				return -piece.BoardPosition.row * 2 + offset;
			case Match3BoardPiece.TileGravityDirection.Left:
				return -piece.BoardPosition.col * 2 + offset;
			case Match3BoardPiece.TileGravityDirection.Right:
				return piece.BoardPosition.col * 2 + offset;
		}
		return piece.BoardPosition.row * 2 + offset;
	}

	#region Spawn
	/// <summary>
	/// True when a tile was spawned.
	/// </summary>
	private static bool SpawnNewTiles(BoardData data, Match3BoardRenderer boardRenderer)
	{
		if (boardRenderer == null || TileSpawnerBehavior.forceStopSpawn)
		{
			return false;
		}
		bool spawned = false;
		for (int row = 0; row < data.numRows; row++)
		{
			for (int col = 0; col < data.numColumns; col++)
			{
				Match3BoardPiece piece = data[row, col] as Match3BoardPiece;
				if (piece != null && CanSpawnOn(piece))
				{
					spawned |= SpawnOn(piece, boardRenderer);
				}
			}
		}
		return spawned;
	}

	public static bool CanSpawnOn(Match3BoardPiece piece)
	{
		return piece.IsTileSpawner && piece.Tile == null && !piece.IsReserved && !piece.IsBlocked && !piece.IsEmpty
			&& piece.AllowTileFalling;
	}

	/// <summary>
	/// A new tile one cell above the spawner piece (against its gravity), falling into it.
	/// </summary>
	private static bool SpawnOn(Match3BoardPiece piece, Match3BoardRenderer boardRenderer)
	{
		int tileType;
		int tileColor;
		if (!piece.TileSpawner.TryGetTileToSpawn(out tileType, out tileColor))
		{
			return false;
		}

		AbstractTile tile = boardRenderer.SpawnSpecificTile(tileType, tileColor, true);
		if (tile == null)
		{
			return false;
		}

		Vector3 position = piece.LocalPosition;
		switch (piece.gravityDirection)
		{
			case Match3BoardPiece.TileGravityDirection.Top:
				position.y -= Match3BoardRenderer.vertTileDistance;
				break;
			case Match3BoardPiece.TileGravityDirection.Left:
				position.x += Match3BoardRenderer.horizTileDistance;
				break;
			case Match3BoardPiece.TileGravityDirection.Right:
				position.x -= Match3BoardRenderer.horizTileDistance;
				break;
			default:
				position.y += Match3BoardRenderer.vertTileDistance;
				break;
		}
		position.z = tile.transform.localPosition.z;
		tile.transform.localPosition = position;
		tile.InitComponent();

		TileGravityController gravity = tile.gravity;
		if (gravity == null)
		{
			// A tile without gravity is put straight on the piece.
			piece.Tile = tile;
			piece.ResetTilePosition();
		}
		else
		{
			gravity.justSpawned = true;
			gravity.isFirstTrip = true;
			gravity.toSpawnToPiece = piece;
			gravity.PassiveGravityStartMoving();
			if (gravity.hasActiveGravity)
			{
				// Reserves the piece at once, so it is not filled twice.
				gravity.ActiveGravityInit();
			}
		}

		tile.InitAfterAttachedToBoard();
		Match3TurnDirector.RaiseTileCreated(tile);
		return true;
	}
	#endregion
}
