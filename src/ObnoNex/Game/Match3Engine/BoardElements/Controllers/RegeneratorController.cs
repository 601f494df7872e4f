using System;
using System.Collections.Generic;
using ElmeNex.Core.Utils;
using UnityEngine;

/// <summary>
/// Gives cells their tile back: for each group, when the group's tile on one of its cells is gone
/// (destroyed, or the cell holds another tile), turnsToRegenerate moves later a new one is put
/// there, up to maxTilesPerTurn cells of the group a time, once the board settles.
/// </summary>
public class RegeneratorController : AbstractBoardController
{
	[Serializable]
	public class RegenerationGroup
	{
		public List<BoardCoord> cells = new List<BoardCoord>();
		/// <summary>
		/// Tile prefab (by name) of the group; tileType is used when it is empty.
		/// </summary>
		public string tilePrefabName;
		[TileType]
		public int tileType;
		[Colors]
		public int tileColor;
		public int turnsToRegenerate = 1;
		public int maxTilesPerTurn = 1;

		/// <summary>
		/// Moves each cell has been without the group's tile.
		/// </summary>
		[NonSerialized]
		public Dictionary<BoardCoord, int> turnsWithout = new Dictionary<BoardCoord, int>();
	}

	public static event Action<AbstractTile> OnTileRegenerated;

	public List<RegenerationGroup> regenerationGroups = new List<RegenerationGroup>();

	private bool pendingRegeneration;
	private bool isRunning;

	public override void InitComponent()
	{
		base.InitComponent();
		foreach (RegenerationGroup group in regenerationGroups)
		{
			ResolveTileType(group);
			group.turnsWithout = new Dictionary<BoardCoord, int>();
		}
		Match3TurnDirector.OnNewMove += HandleOnNewMove;
		Match3Logic.OnEndBoard += HandleOnEndBoard;
		isRunning = true;
	}

	private void OnDestroy()
	{
		Stop();
	}

	private void Stop()
	{
		isRunning = false;
		Match3TurnDirector.OnNewMove -= HandleOnNewMove;
		Match3Logic.OnEndBoard -= HandleOnEndBoard;
	}

	private void HandleOnEndBoard()
	{
		Stop();
	}

	/// <summary>
	/// A group named by prefab takes the prefab's tile type.
	/// </summary>
	private static void ResolveTileType(RegenerationGroup group)
	{
		group.tileType = TileTypeOfPrefab(group.tilePrefabName, group.tileType);
	}

	private void HandleOnNewMove(AbstractTile first, AbstractTile second)
	{
		if (ParentBoard != null && Singleton<Match3Manager>.IsInstanceValid && Match3Manager.Instance.ActiveBoard != ParentBoard)
		{
			return;
		}
		pendingRegeneration = true;
	}

	private void Update()
	{
		if (!isRunning || !pendingRegeneration || !IsBoardReady())
		{
			return;
		}
		pendingRegeneration = false;

		bool regenerated = false;
		foreach (RegenerationGroup group in regenerationGroups)
		{
			regenerated |= Regenerate(group);
		}
		if (regenerated)
		{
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
	/// One move more for every cell without the tile; those that waited long enough get it back.
	/// </summary>
	private bool Regenerate(RegenerationGroup group)
	{
		BoardData boardData = Match3Manager.Instance.boardData;
		List<Match3BoardPiece> ready = new List<Match3BoardPiece>();
		foreach (BoardCoord cell in group.cells)
		{
			Match3BoardPiece piece = boardData.IsValidPos(cell) ? boardData[cell] as Match3BoardPiece : null;
			if (piece == null)
			{
				continue;
			}
			if (piece.Tile != null && piece.Tile.tileType == group.tileType)
			{
				group.turnsWithout[cell] = 0;
				continue;
			}

			int turns;
			group.turnsWithout.TryGetValue(cell, out turns);
			group.turnsWithout[cell] = ++turns;
			if (turns >= group.turnsToRegenerate && CanTakeTile(piece))
			{
				ready.Add(piece);
			}
		}

		bool regenerated = false;
		for (int i = 0; i < group.maxTilesPerTurn && ready.Count > 0; i++)
		{
			int index = UnityEngine.Random.Range(0, ready.Count);
			Match3BoardPiece piece = ready[index];
			ready.RemoveAt(index);

			AbstractTile oldTile = piece.Tile;
			AbstractTile newTile = Match3Manager.Instance.ActiveBoard.boardRenderer.SpawnSpecificTileAt(piece.BoardPosition, group.tileType, group.tileColor);
			if (newTile == null)
			{
				break;
			}
			if (oldTile != null)
			{
				Destroy(oldTile.gameObject);
			}
			group.turnsWithout[piece.BoardPosition] = 0;
			regenerated = true;
			if (OnTileRegenerated != null)
			{
				OnTileRegenerated(newTile);
			}
		}
		return regenerated;
	}

	/// <summary>
	/// A free piece, or one holding a plain tile that may be replaced.
	/// </summary>
	private static bool CanTakeTile(Match3BoardPiece piece)
	{
		if (piece.IsBlocked || piece.IsEmpty)
		{
			return false;
		}
		AbstractTile tile = piece.Tile;
		return tile == null || (tile.tileType == TileType.Normal && tile.CanBeMatched && !tile.IsMoving && !tile.isDestroying && !tile.isTrigger);
	}
}
