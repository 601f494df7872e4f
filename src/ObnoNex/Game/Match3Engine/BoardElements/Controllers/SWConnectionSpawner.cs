/*
 * Each frame the base spawner update runs, and then, if connecting is on and the board is ready,
 * ConnectTiles scans the whole grid. FloodGroup walks side neighbours from each unvisited
 * connectable tile, sharing one visited set across the scan. Groups that are large enough are
 * gathered first and destroyed after the scan, each with its connect animation. The board is then
 * marked unstable so the logic settles it again. A copy sitting on a board piece skips both init
 * and update.
 */
using System.Collections.Generic;
using ElmeNex.Core.Utils;
using ObnoNex.Game.Match3Engine.Tiles.Renderers;
using UnityEngine;

/// <summary>
/// Brings connection tiles (coins) in through the spawners and connects them: once the board
/// settles, every group of at least minTilesToDestroy connection tiles touching side by side is
/// collected. canConnectTiles switches the connecting off (tutorials). On a board piece (a
/// despawner cell of the level data) it does nothing.
/// </summary>
public class SWConnectionSpawner : SpecificTileSpawnerController
{
	public int minTilesToDestroy = 3;
	public bool canConnectTiles = true;

	/// <summary>
	/// -1 means not yet checked, 0 means no, 1 means yes; the first read caches the result so
	/// GetComponent runs once.
	/// </summary>
	private int onBoardPiece = -1;

	private bool IsOnBoardPiece
	{
		get
		{
			if (onBoardPiece < 0)
			{
				onBoardPiece = GetComponent<AbstractBoardPiece>() != null ? 1 : 0;
			}
			return onBoardPiece == 1;
		}
	}

	public override void InitComponent()
	{
		if (IsOnBoardPiece)
		{
			return;
		}
		base.InitComponent();
	}

	protected override bool IsSpawnedTile(AbstractTile tile)
	{
		return tile is SWConnectionTile || base.IsSpawnedTile(tile);
	}

	protected override void Update()
	{
		if (IsOnBoardPiece)
		{
			return;
		}
		base.Update();
		if (canConnectTiles && IsBoardReady())
		{
			ConnectTiles();
		}
	}

	/// <summary>
	/// Collects the groups of connection tiles that are big enough.
	/// </summary>
	private void ConnectTiles()
	{
		BoardData boardData = Match3Manager.Instance.boardData;
		// Shared by every flood in the scan, so each tile joins at most one group.
		HashSet<AbstractTile> visited = new HashSet<AbstractTile>();
		List<AbstractTile> toCollect = new List<AbstractTile>();

		for (int row = 0; row < boardData.numRows; row++)
		{
			for (int col = 0; col < boardData.numColumns; col++)
			{
				AbstractTile tile = TileAt(boardData, row, col);
				if (!IsConnectable(tile) || visited.Contains(tile))
				{
					continue;
				}
				List<AbstractTile> group = FloodGroup(boardData, row, col, visited);
				// Mathf.Max makes a minTilesToDestroy of 0 or less mean every connectable tile,
				// even a lone one. With 3, a pair stays on the board.
				if (group.Count >= Mathf.Max(1, minTilesToDestroy))
				{
					toCollect.AddRange(group);
				}
			}
		}

		// Destruction waits until every group is found, so all groups come from the same board
		// state.
		foreach (AbstractTile tile in toCollect)
		{
			SWConnectionRenderer connectionRenderer = tile.GetComponentInChildren<SWConnectionRenderer>();
			if (connectionRenderer != null)
			{
				connectionRenderer.DoConnectAnim();
			}
			tile.Destroy();
		}
		if (toCollect.Count > 0)
		{
			Match3Manager.Instance.logic.IsBoardStable = false;
			Match3Manager.Instance.logic.TryCheckStableBoard();
		}
	}

	private bool IsConnectable(AbstractTile tile)
	{
		// IsSpawnedTile accepts SWConnectionTile or whatever the base spawner accepts.
		return tile != null && IsSpawnedTile(tile) && !tile.IsMoving && !tile.isDestroying;
	}

	private static AbstractTile TileAt(BoardData boardData, int row, int col)
	{
		// Positions off the board or without a piece give null, which IsConnectable rejects.
		if (!boardData.IsValidPos(row, col) || boardData[row, col] == null)
		{
			return null;
		}
		return boardData[row, col].Tile;
	}

	private List<AbstractTile> FloodGroup(BoardData boardData, int row, int col, HashSet<AbstractTile> visited)
	{
		List<AbstractTile> group = new List<AbstractTile>();
		Stack<BoardCoord> open = new Stack<BoardCoord>();
		open.Push(new BoardCoord(row, col));
		// The start tile is marked before any neighbour can push it again.
		visited.Add(TileAt(boardData, row, col));
		while (open.Count > 0)
		{
			BoardCoord coord = open.Pop();
			group.Add(TileAt(boardData, coord.row, coord.col));
			// Only up, down, left and right neighbours are checked, so diagonal tiles do not
			// connect.
			BoardCoord[] sides = { new BoardCoord(coord.row - 1, coord.col), new BoardCoord(coord.row + 1, coord.col), new BoardCoord(coord.row, coord.col - 1), new BoardCoord(coord.row, coord.col + 1) };
			foreach (BoardCoord side in sides)
			{
				AbstractTile tile = TileAt(boardData, side.row, side.col);
				if (IsConnectable(tile) && !visited.Contains(tile))
				{
					// Marking on push rather than pop keeps a tile from entering the stack twice.
					// A 2x2 block yields a group of 4.
					visited.Add(tile);
					open.Push(side);
				}
			}
		}
		return group;
	}
}
