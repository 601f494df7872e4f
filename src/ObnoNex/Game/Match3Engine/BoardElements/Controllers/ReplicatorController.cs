/*
 * Event handlers only set flags: a move sets pendingReplication, and a destroyed or hit tile sets
 * wasHit on every group of that tile type. Update acts on those flags only once the board is ready
 * and stable, so several moves made before the board settles count as one. The order is
 * InitComponent, which subscribes, then one pass per settled move, then Stop when the board ends
 * or the object is destroyed. Grow picks random (source, neighbour) pairs and spawns the group's
 * tile on the neighbour, replacing the plain tile that was there.
 */
using System;
using System.Collections.Generic;
using ElmeNex.Core.Utils;
using UnityEngine;

/// <summary>
/// Tiles that spread: for each group, after turnsToReplicate moves in which no tile of the group
/// was hit or destroyed, once the board settles one of them grows into a side neighbour holding a
/// plain tile (or into a piece without tile when canGrowOnBlankPieces), up to maxTilesPerTurn a time.
/// lastCandidatePiece is the piece the last growth came from (its renderer animates from there).
/// </summary>
public class ReplicatorController : AbstractBoardController
{
	[Serializable]
	public class ReplicationGroup
	{
		/// <summary>
		/// Tile prefab (by name) of the group; tileType is used when it is empty.
		/// </summary>
		public string tilePrefabName;
		[TileType]
		public int tileType;
		[Colors]
		public int tileColor;
		public int turnsToReplicate = 1;
		public int maxTilesPerTurn = 1;

		/// <summary>
		/// Settled moves without a hit since the group last grew or was hit; reset to 0 in both
		/// cases.
		/// </summary>
		[NonSerialized]
		public int turnsWithoutHit;
		/// <summary>
		/// Set by the hit handlers between passes and cleared by the next Update pass.
		/// </summary>
		[NonSerialized]
		public bool wasHit;
	}

	public static event Action<AbstractTile> OnTileReplicated;

	/// <summary>
	/// Static, so every replicator shares it; each pick overwrites it, and it keeps the last value
	/// between turns.
	/// </summary>
	public static AbstractBoardPiece lastCandidatePiece;

	public bool canGrowOnBlankPieces;
	public List<ReplicationGroup> replicationGroups = new List<ReplicationGroup>();

	private bool pendingReplication;
	private bool isRunning;

	public override void InitComponent()
	{
		base.InitComponent();
		foreach (ReplicationGroup group in replicationGroups)
		{
			ResolveTileType(group);
			group.turnsWithoutHit = 0;
			group.wasHit = false;
		}
		Match3TurnDirector.OnNewMove += HandleOnNewMove;
		// Destroyed tiles and blocker hits share one handler, and both count as a hit on any group
		// with the same tileType.
		Match3TurnDirector.OnAnyTileDestroyed += HandleOnTileHit;
		BlockerTile.OnWasBlockerHit += HandleOnTileHit;
		Match3Logic.OnEndBoard += HandleOnEndBoard;
		isRunning = true;
	}

	protected virtual void OnDestroy()
	{
		Stop();
	}

	private void Stop()
	{
		isRunning = false;
		Match3TurnDirector.OnNewMove -= HandleOnNewMove;
		Match3TurnDirector.OnAnyTileDestroyed -= HandleOnTileHit;
		BlockerTile.OnWasBlockerHit -= HandleOnTileHit;
		Match3Logic.OnEndBoard -= HandleOnEndBoard;
	}

	private void HandleOnEndBoard()
	{
		Stop();
	}

	private static void ResolveTileType(ReplicationGroup group)
	{
		group.tileType = TileTypeOfPrefab(group.tilePrefabName, group.tileType);
	}

	private bool IsOwnBoardActive()
	{
		// With no parent board or no manager this returns true, so events are counted then too.
		return ParentBoard == null || !Singleton<Match3Manager>.IsInstanceValid || Match3Manager.Instance.ActiveBoard == ParentBoard;
	}

	private void HandleOnTileHit(AbstractTile tile)
	{
		if (tile == null || !IsOwnBoardActive())
		{
			return;
		}
		foreach (ReplicationGroup group in replicationGroups)
		{
			if (group.tileType == tile.tileType)
			{
				group.wasHit = true;
			}
		}
	}

	private void HandleOnNewMove(AbstractTile first, AbstractTile second)
	{
		if (IsOwnBoardActive())
		{
			pendingReplication = true;
		}
	}

	private void Update()
	{
		if (!isRunning || !pendingReplication || !IsBoardReady())
		{
			return;
		}
		// Cleared before the pass, so this pass runs once even if several moves came in while the
		// board was unstable.
		pendingReplication = false;

		bool grown = false;
		foreach (ReplicationGroup group in replicationGroups)
		{
			// A hit move resets the count and skips growth. With turnsToReplicate 2: a clean move
			// gives 1, a second gives 2 and the group grows, and a hit in between restarts at 0.
			if (group.wasHit)
			{
				group.wasHit = false;
				group.turnsWithoutHit = 0;
				continue;
			}
			group.turnsWithoutHit++;
			// The counter is at least 1 here, so a turnsToReplicate of 0 or less grows after every
			// clean move.
			if (group.turnsWithoutHit >= group.turnsToReplicate)
			{
				group.turnsWithoutHit = 0;
				grown |= Replicate(group);
			}
		}
		if (grown)
		{
			// New tiles were spawned, so the board is handed back to the logic's stability check.
			Match3Manager.Instance.logic.IsBoardStable = false;
			Match3Manager.Instance.logic.TryCheckStableBoard();
		}
	}

	private static bool IsBoardReady()
	{
		return Singleton<Match3Manager>.IsInstanceValid && Match3Manager.Instance.logic != null && Match3Manager.Instance.logic.isMatch3EngineGameStarted
			&& Match3Manager.Instance.boardData != null && Match3Manager.Instance.logic.IsBoardStable;
	}

	/// <summary>
	/// The group's tiles on the board.
	/// </summary>
	protected List<AbstractTile> GetGroupTiles(ReplicationGroup group)
	{
		List<AbstractTile> tiles = new List<AbstractTile>();
		foreach (AbstractTile tile in Match3Manager.Instance.boardData.GetAllTilesInBoard())
		{
			if (tile != null && tile.tileType == group.tileType && !tile.isDestroying)
			{
				tiles.Add(tile);
			}
		}
		return tiles;
	}

	/// <summary>
	/// Grows the group; false when nothing changed.
	/// </summary>
	protected virtual bool Replicate(ReplicationGroup group)
	{
		return Grow(group, group.maxTilesPerTurn);
	}

	protected bool Grow(ReplicationGroup group, int count)
	{
		bool grown = false;
		for (int i = 0; i < count; i++)
		{
			// Rebuilt after each spawn, so every later pick reads the board as it now stands.
			List<KeyValuePair<Match3BoardPiece, Match3BoardPiece>> candidates = GetGrowCandidates(group);
			if (candidates.Count == 0)
			{
				break;
			}
			// A neighbour touched by two group tiles appears once per source, so it is twice as
			// likely to be picked.
			KeyValuePair<Match3BoardPiece, Match3BoardPiece> pick = candidates[UnityEngine.Random.Range(0, candidates.Count)];
			lastCandidatePiece = pick.Key;

			// Read before spawning, because the spawn puts a new tile on that piece.
			AbstractTile oldTile = pick.Value.Tile;
			AbstractTile newTile = Match3Manager.Instance.ActiveBoard.boardRenderer.SpawnSpecificTileAt(pick.Value.BoardPosition, group.tileType, group.tileColor);
			if (newTile == null)
			{
				// A failed spawn ends this group's growth for the turn; earlier growths still
				// count.
				break;
			}
			if (oldTile != null)
			{
				Destroy(oldTile.gameObject);
			}
			grown = true;
			if (OnTileReplicated != null)
			{
				OnTileReplicated(newTile);
			}
		}
		return grown;
	}

	/// <summary>
	/// (piece of a group tile, side neighbour it can grow into).
	/// </summary>
	private List<KeyValuePair<Match3BoardPiece, Match3BoardPiece>> GetGrowCandidates(ReplicationGroup group)
	{
		List<KeyValuePair<Match3BoardPiece, Match3BoardPiece>> candidates = new List<KeyValuePair<Match3BoardPiece, Match3BoardPiece>>();
		foreach (AbstractTile tile in GetGroupTiles(group))
		{
			Match3BoardPiece source = tile.BoardPiece as Match3BoardPiece;
			if (source == null)
			{
				continue;
			}
			Match3BoardPiece[] sides = { source.Top, source.Bottom, source.Left, source.Right };
			foreach (Match3BoardPiece side in sides)
			{
				if (side != null && CanGrowInto(side))
				{
					candidates.Add(new KeyValuePair<Match3BoardPiece, Match3BoardPiece>(source, side));
				}
			}
		}
		return candidates;
	}

	private bool CanGrowInto(Match3BoardPiece piece)
	{
		// Unlike a move's target in general, blocked, empty and covered pieces never receive
		// growth.
		if (piece.IsBlocked || piece.IsEmpty || piece.IsCovered)
		{
			return false;
		}
		AbstractTile tile = piece.Tile;
		if (tile == null)
		{
			return canGrowOnBlankPieces;
		}
		// Only plain, matchable tiles that are not moving, being destroyed or triggers can be
		// overwritten.
		return tile.tileType == TileType.Normal && tile.CanBeMatched && !tile.IsMoving && !tile.isDestroying && !tile.isTrigger;
	}
}
