using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Lays out a match-3 board: cell [row, col] sits at x = col * horizontalTileDistance + horizontalTileOffset,
/// y = -row * verticalTileDistance + verticalTileOffset, in the board's local space. SetupBoard reads the
/// pieces under the board, builds its BoardData, links the pieces, puts the first tiles on them and
/// starts the board controllers. It also spawns tiles by type and colour from tilePrefabs.
/// </summary>
public class Match3BoardRenderer : AbstractBoardRenderer
{
	#region Static layout
	/// <summary>
	/// Distances of the board being played, shared by tiles and effects.
	/// </summary>
	public static float vertTileDistance = 1f;
	public static float horizTileDistance = 1f;
	public static float halfVertTileDistance = 0.5f;
	public static float halfHorizTileDistance = 0.5f;

	/// <summary>
	/// Raised when the shape of the board changed (pieces blocked, unblocked, compacted) and the
	/// piece borders must be drawn again.
	/// </summary>
	public static event Action OnBordersNeedRecalculation;

	public static void LaunchEventBordersNeedRecalculation()
	{
		if (OnBordersNeedRecalculation != null)
		{
			OnBordersNeedRecalculation();
		}
	}
	#endregion

	#region Serialized data
	[Header("Layout")]
	public float horizontalTileDistance = 1f;
	public float verticalTileDistance = 1f;
	public float horizontalTileOffset = 0f;
	public float verticalTileOffset = 0f;

	/// <summary>
	/// Size of the grid; 0 means "as far as the pieces go".
	/// </summary>
	public int numRows = 0;
	public int numColumns = 0;

	[Header("Tiles")]
	/// <summary>
	/// How many generic colours the board uses.
	/// </summary>
	public int maximumNumBoardColors = 5;

	/// <summary>
	/// Tile prefabs spawned by type; Match3Manager.tilesPrefabs is searched when none matches here.
	/// </summary>
	public List<GameObject> tilesPrefabs = new List<GameObject>();

	/// <summary>
	/// Tiles appear with a random delay up to this many seconds once the board shows.
	/// </summary>
	public float maxTimeDelayedForTilesToAppear = 0.5f;
	#endregion

	private bool hasToWaitToDoAppearEffect = true;

	/// <summary>
	/// True until the board is shown: new tiles hold their appear effect until then.
	/// </summary>
	public bool HasToWaitToDoAppearEffect
	{
		get { return hasToWaitToDoAppearEffect; }
		set { hasToWaitToDoAppearEffect = value; }
	}

	#region Layout helpers
	public void ApplyTileDistances()
	{
		vertTileDistance = verticalTileDistance;
		horizTileDistance = horizontalTileDistance;
		halfVertTileDistance = verticalTileDistance * 0.5f;
		halfHorizTileDistance = horizontalTileDistance * 0.5f;
	}

	public Vector3 GetLocalPosition(int row, int col)
	{
		return new Vector3(col * horizontalTileDistance + horizontalTileOffset, -row * verticalTileDistance + verticalTileOffset, 0f);
	}

	public Vector3 GetWorldPosition(int row, int col)
	{
		return transform.TransformPoint(GetLocalPosition(row, col));
	}

	/// <summary>
	/// The cell under a point given in the board's local space (it may lie outside the board).
	/// </summary>
	public BoardCoord GetCoordFromLocalPosition(Vector3 localPosition)
	{
		int col = Mathf.RoundToInt((localPosition.x - horizontalTileOffset) / (horizontalTileDistance != 0f ? horizontalTileDistance : 1f));
		int row = Mathf.RoundToInt((verticalTileOffset - localPosition.y) / (verticalTileDistance != 0f ? verticalTileDistance : 1f));
		return new BoardCoord(row, col);
	}

	public BoardCoord GetCoordFromWorldPosition(Vector3 worldPosition)
	{
		return GetCoordFromLocalPosition(transform.InverseTransformPoint(worldPosition));
	}
	#endregion

	#region Setup
	public BoardData SetupBoard(Board _board)
	{
		board = _board;
		isSetupFinished = false;
		hasToWaitToDoAppearEffect = true;
		ApplyTileDistances();

		// Pieces and their cells
		List<AbstractBoardPiece> pieces = new List<AbstractBoardPiece>();
		foreach (AbstractBoardPiece piece in _board.GetComponentsInChildren<AbstractBoardPiece>(true))
		{
			if (piece is CharacterEmptyBoardPiece)
			{
				continue;
			}
			if (!piece.BoardPosition.IsValid)
			{
				piece.BoardPosition = GetCoordFromWorldPosition(piece.transform.position);
			}
			pieces.Add(piece);
		}

		int rows = numRows;
		int cols = numColumns;
		foreach (AbstractBoardPiece piece in pieces)
		{
			rows = Mathf.Max(rows, piece.BoardPosition.row + 1);
			cols = Mathf.Max(cols, piece.BoardPosition.col + 1);
		}

		BoardData data = new BoardData(rows, cols);
		foreach (AbstractBoardPiece piece in pieces)
		{
			if (!piece.BoardPosition.IsValid)
			{
				Debug.LogError(string.Format("[Match3BoardRenderer] {0} lies outside the board", piece.name));
				continue;
			}
			if (data[piece.BoardPosition] != null)
			{
				Debug.LogError(string.Format("[Match3BoardRenderer] Two pieces on cell {0}: {1} and {2}", piece.BoardPosition, data[piece.BoardPosition].name, piece.name));
				continue;
			}
			data[piece.BoardPosition] = piece;
			piece.Board = _board;
		}
		_board.boardData = data;

		data.ApplyActionToAll(piece =>
		{
			Match3BoardPiece m3Piece = piece as Match3BoardPiece;
			if (m3Piece != null)
			{
				m3Piece.UpdateNeighbors(data);
			}
		});

		// Pieces
		data.ApplyActionToAll(piece =>
		{
			if (_board.boardPieceBackground != null)
			{
				piece.SetBackground(_board.boardPieceBackground);
			}
			piece.InitComponent(this);
		});

		// Tiles already placed by the level
		data.ApplyActionToAll(piece =>
		{
			if (piece.Tile != null)
			{
				InitTileOnPiece(piece.Tile, piece);
			}
		});

		// First tiles, without lines already made
		for (int row = 0; row < data.numRows; row++)
		{
			for (int col = 0; col < data.numColumns; col++)
			{
				Match3BoardPiece piece = data[row, col] as Match3BoardPiece;
				if (piece != null && piece.NeedsInitialTile())
				{
					SpawnInitialTile(data, piece);
				}
			}
		}

		// Every tile is on its piece and every piece is linked.
		data.ApplyActionToAll(piece =>
		{
			if (piece.Tile != null)
			{
				piece.Tile.InitAfterAttachedToBoard();
			}
		});

		return data;
	}

	/// <summary>
	/// Raises OnBoardFinishedSetup; the board calls it after starting its controllers.
	/// </summary>
	public void FinishSetup()
	{
		RaiseOnBoardFinishedSetup();
	}

	private void InitTileOnPiece(AbstractTile tile, AbstractBoardPiece piece)
	{
		if (tile.BoardPiece != piece)
		{
			tile.BoardPiece = piece;
		}
		if (tile.transform.parent != transform)
		{
			tile.transform.SetParent(transform, true);
		}
		tile.InitComponent();
		Match3BoardPiece m3Piece = piece as Match3BoardPiece;
		if (m3Piece != null)
		{
			m3Piece.ResetTilePosition();
		}
	}

	private void SpawnInitialTile(BoardData data, Match3BoardPiece piece)
	{
		int row = piece.BoardPosition.row;
		int col = piece.BoardPosition.col;
		List<int> excludedColors = new List<int>();
		AddLineColor(excludedColors, data[row, col - 1], data[row, col - 2]);
		AddLineColor(excludedColors, data[row - 1, col], data[row - 2, col]);

		int tileType;
		int tileColor;
		if (piece.initialTileSpawnRule.GetTileToSpawn(out tileType, out tileColor, excludedColors))
		{
			AbstractTile newTile = SpawnSpecificTileAt(piece.BoardPosition, tileType, tileColor, true);
			if (newTile == null)
			{
				Debug.LogError(string.Format("[Match3BoardRenderer] No prefab for tile type {0} on {1}", tileType, piece.BoardPosition));
			}
		}
	}

	/// <summary>
	/// When the two previous cells of a line share a matchable colour, a third one would make a line.
	/// </summary>
	private static void AddLineColor(List<int> excludedColors, AbstractBoardPiece first, AbstractBoardPiece second)
	{
		if (first == null || second == null || first.Tile == null || second.Tile == null)
		{
			return;
		}
		if (first.Tile.CanBeMatched && second.Tile.CanBeMatched && first.Tile.tileColor == second.Tile.tileColor && first.Tile.tileColor != 0)
		{
			excludedColors.Add(first.Tile.tileColor);
		}
	}
	#endregion

	#region Spawn
	/// <summary>
	/// The prefab of a tile type: this board's list first, then the manager's.
	/// </summary>
	public AbstractTile GetTilePrefab(int tileType)
	{
		AbstractTile prefab = FindPrefab(tilesPrefabs, tileType);
		if (prefab == null && Match3Manager.IsInstanceValid)
		{
			prefab = FindPrefab(Match3Manager.Instance.tilesPrefabs, tileType);
		}
		return prefab;
	}

	private static AbstractTile FindPrefab(List<GameObject> prefabs, int tileType)
	{
		if (prefabs == null)
		{
			return null;
		}
		foreach (GameObject prefab in prefabs)
		{
			AbstractTile tile = prefab != null ? prefab.GetComponent<AbstractTile>() : null;
			if (tile != null && tile.tileType == tileType)
			{
				return tile;
			}
		}
		return null;
	}

	/// <summary>
	/// A new tile of that type and colour (colour 0 keeps the prefab's), under the board but on no
	/// piece. Null when there is no prefab for the type. appearEffect false is for tiles that replace
	/// another in place: the tile's renderer decides how it appears.
	/// </summary>
	public AbstractTile SpawnSpecificTile(int tileType, int tileColor = 0, bool appearEffect = true)
	{
		AbstractTile prefab = GetTilePrefab(tileType);
		if (prefab == null)
		{
			Debug.LogError(string.Format("[Match3BoardRenderer] No tile prefab for type {0}", tileType));
			return null;
		}

		AbstractTile newTile = Instantiate(prefab, transform);
		newTile.name = prefab.name;
		newTile.tileType = tileType;
		if (tileColor != 0)
		{
			newTile.tileColor = tileColor;
		}
		return newTile;
	}

	/// <summary>
	/// A new tile placed on the piece of that cell (replacing the reference to the tile it held;
	/// the caller disposes of that one), initialised and announced as created.
	/// </summary>
	public AbstractTile SpawnSpecificTileAt(BoardCoord coord, int tileType, int tileColor = 0, bool appearEffect = true)
	{
		BoardData data = board != null ? board.boardData : null;
		AbstractBoardPiece piece = data != null ? data[coord] : null;
		if (piece == null)
		{
			Debug.LogError(string.Format("[Match3BoardRenderer] No piece on {0} to spawn a tile", coord));
			return null;
		}

		AbstractTile newTile = SpawnSpecificTile(tileType, tileColor, appearEffect);
		if (newTile == null)
		{
			return null;
		}

		newTile.transform.localPosition = piece.LocalPosition;
		piece.Tile = newTile;
		InitTileOnPiece(newTile, piece);
		if (isSetupFinished)
		{
			newTile.InitAfterAttachedToBoard();
		}

		if (Match3Manager.IsInstanceValid && Match3Manager.Instance.logic != null && Match3Manager.Instance.logic.isMatch3EngineGameStarted)
		{
			Match3TurnDirector.RaiseTileCreated(newTile);
			Match3Manager.Instance.logic.IsBoardStable = false;
		}
		return newTile;
	}
	#endregion
}
