using System.Collections.Generic;
using ElmeNex.Core.Utils;
using UnityEngine;

/// <summary>
/// Brings special tiles into the board through its spawner pieces: after initialTurnsDelay moves,
/// and then every turnsToSpawn moves, once the board settles it turns up to maxTilesToSpawnPerTurn
/// plain tiles on spawner pieces (those not in spawnersToIgnore) into tiles of spawnRule. It stops
/// after totalTilesToSpawn tiles (unless isInfiniteSpawner) and never keeps more than maxTilesOnBoard
/// of them on the board (0: no limit). With autoCalculeByWinCondition the total is what the board's
/// goals still need.
/// </summary>
public abstract class AbstractSpawnerController : AbstractBoardController
{
	public bool autoCalculeByWinCondition;
	public bool isInfiniteSpawner;
	public int totalTilesToSpawn = 1;
	public int initialTurnsDelay;
	public int turnsToSpawn = 1;
	public int maxTilesToSpawnPerTurn = 1;
	public int maxTilesOnBoard;

	public List<TileSpawnerBehavior> spawnersToIgnore = new List<TileSpawnerBehavior>();
	public TileSpawnRule spawnRule = new TileSpawnRule();

	protected int tilesSpawned;
	protected int movesDone;
	private int lastSpawnMove = -1;
	private bool pendingSpawn;
	private bool isRunning;

	/// <summary>
	/// Tiles still to bring in (int.MaxValue for an infinite spawner).
	/// </summary>
	public int PendingToSpawn
	{
		get { return isInfiniteSpawner ? int.MaxValue : Mathf.Max(0, totalTilesToSpawn - tilesSpawned); }
	}

	public override void InitComponent()
	{
		base.InitComponent();
		tilesSpawned = 0;
		movesDone = 0;
		lastSpawnMove = -1;

		if (autoCalculeByWinCondition)
		{
			int fromGoals = CalculateTilesFromWinCondition();
			if (fromGoals >= 0)
			{
				totalTilesToSpawn = fromGoals;
			}
		}

		Match3TurnDirector.OnNewMove += HandleOnNewMove;
		Match3Logic.OnEndBoard += HandleOnEndBoard;
		isRunning = true;
		pendingSpawn = initialTurnsDelay <= 0;
	}

	protected virtual void OnDestroy()
	{
		Stop();
	}

	private void Stop()
	{
		isRunning = false;
		Match3TurnDirector.OnNewMove -= HandleOnNewMove;
		Match3Logic.OnEndBoard -= HandleOnEndBoard;
	}

	/// <summary>
	/// Total the goals need, or -1 when the goals say nothing about these tiles.
	/// </summary>
	protected abstract int CalculateTilesFromWinCondition();

	/// <summary>
	/// Whether a tile on the board is one of this controller's.
	/// </summary>
	protected virtual bool IsSpawnedTile(AbstractTile tile)
	{
		if (tile == null || spawnRule == null || spawnRule.ruleEntries == null)
		{
			return false;
		}
		foreach (RuleEntry entry in spawnRule.ruleEntries)
		{
			if (entry != null && entry.tileType == tile.tileType)
			{
				return true;
			}
		}
		return false;
	}

	private void HandleOnNewMove(AbstractTile first, AbstractTile second)
	{
		if (!IsOwnBoardActive())
		{
			return;
		}
		movesDone++;
		int sinceDelay = movesDone - initialTurnsDelay;
		if (sinceDelay >= 0 && sinceDelay % Mathf.Max(1, turnsToSpawn) == 0 && lastSpawnMove != movesDone)
		{
			pendingSpawn = true;
		}
	}

	private void HandleOnEndBoard()
	{
		Stop();
	}

	protected virtual void Update()
	{
		if (!isRunning || !pendingSpawn || !IsBoardReady())
		{
			return;
		}
		pendingSpawn = false;
		lastSpawnMove = movesDone;
		Spawn();
	}

	private bool IsOwnBoardActive()
	{
		return ParentBoard == null || !Singleton<Match3Manager>.IsInstanceValid || Match3Manager.Instance.ActiveBoard == null || Match3Manager.Instance.ActiveBoard == ParentBoard;
	}

	protected bool IsBoardReady()
	{
		return Singleton<Match3Manager>.IsInstanceValid
			&& Match3Manager.Instance.logic != null
			&& Match3Manager.Instance.logic.isMatch3EngineGameStarted
			&& Match3Manager.Instance.ActiveBoard != null
			&& IsOwnBoardActive()
			&& Match3Manager.Instance.boardData != null
			&& Match3Manager.Instance.logic.IsBoardStable;
	}

	public int CountSpawnedTilesOnBoard()
	{
		int count = 0;
		if (!Singleton<Match3Manager>.IsInstanceValid || Match3Manager.Instance.boardData == null)
		{
			return count;
		}
		foreach (AbstractTile tile in Match3Manager.Instance.boardData.GetAllTilesInBoard())
		{
			if (IsSpawnedTile(tile))
			{
				count++;
			}
		}
		return count;
	}

	/// <summary>
	/// The spawner pieces this controller may use.
	/// </summary>
	protected List<Match3BoardPiece> GetSpawnerPieces()
	{
		List<Match3BoardPiece> pieces = new List<Match3BoardPiece>();
		BoardData boardData = Match3Manager.Instance.boardData;
		for (int row = 0; row < boardData.numRows; row++)
		{
			for (int col = 0; col < boardData.numColumns; col++)
			{
				Match3BoardPiece piece = boardData[row, col] as Match3BoardPiece;
				if (piece == null)
				{
					continue;
				}
				TileSpawnerBehavior spawner = piece.GetComponent<TileSpawnerBehavior>();
				if (spawner != null && !spawnersToIgnore.Contains(spawner))
				{
					pieces.Add(piece);
				}
			}
		}
		return pieces;
	}

	private static bool CanBeReplaced(AbstractTile tile)
	{
		return tile != null && tile.tileType == TileType.Normal && tile.CanBeMatched && !tile.IsMoving && !tile.isDestroying && !tile.isTrigger;
	}

	/// <summary>
	/// Turns plain tiles of free spawner pieces into new tiles of the rule.
	/// </summary>
	protected virtual void Spawn()
	{
		int toSpawn = Mathf.Max(1, maxTilesToSpawnPerTurn);
		toSpawn = Mathf.Min(toSpawn, PendingToSpawn);
		if (maxTilesOnBoard > 0)
		{
			toSpawn = Mathf.Min(toSpawn, maxTilesOnBoard - CountSpawnedTilesOnBoard());
		}
		if (toSpawn <= 0 || spawnRule == null || !spawnRule.HasEntries)
		{
			return;
		}

		List<Match3BoardPiece> candidates = GetSpawnerPieces();
		candidates.RemoveAll(piece => !CanBeReplaced(piece.Tile));

		bool spawned = false;
		for (int i = 0; i < toSpawn && candidates.Count > 0; i++)
		{
			int index = Random.Range(0, candidates.Count);
			Match3BoardPiece piece = candidates[index];
			candidates.RemoveAt(index);

			int tileType;
			int tileColor;
			if (!spawnRule.GetTileToSpawn(out tileType, out tileColor))
			{
				break;
			}

			AbstractTile oldTile = piece.Tile;
			AbstractTile newTile = Match3Manager.Instance.ActiveBoard.boardRenderer.SpawnSpecificTileAt(piece.BoardPosition, tileType, tileColor);
			if (newTile == null)
			{
				break;
			}
			Destroy(oldTile.gameObject);
			tilesSpawned++;
			spawned = true;
			OnTileSpawned(newTile);
		}

		if (spawned)
		{
			// The new tiles may make lines: let the board settle again.
			Match3Manager.Instance.logic.IsBoardStable = false;
			Match3Manager.Instance.logic.TryCheckStableBoard();
		}
	}

	protected virtual void OnTileSpawned(AbstractTile tile)
	{
	}
}
