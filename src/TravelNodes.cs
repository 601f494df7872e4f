using System;
using ElmeNex.Core.Utils;
using UnityEngine;

/// <summary>
/// Where something travelling across the board comes in and goes out: two cells given by row
/// and column of the active board (they may lie outside it, e.g. row -1 is above the first row).
/// </summary>
[Serializable]
public class TravelNodes
{
	public int entryRow = -1;
	public int entryColumn = 0;
	public int exitRow = -1;
	public int exitColumn = 0;

	public Vector2 GetEntryNodeBoardPosition()
	{
		return GetBoardPosition(entryRow, entryColumn);
	}

	public Vector2 GetExitNodeBoardPosition()
	{
		return GetBoardPosition(exitRow, exitColumn);
	}

	/// <summary>
	/// The world position of the cell on the active board; without a board, the cell's place on a
	/// board of unit cells at the origin.
	/// </summary>
	private static Vector2 GetBoardPosition(int row, int column)
	{
		if (Singleton<Match3Manager>.IsInstanceValid)
		{
			Board board = Singleton<Match3Manager>.Instance.ActiveBoard;
			if (board != null && board.boardRenderer != null)
			{
				Vector3 position = board.boardRenderer.GetWorldPosition(row, column);
				return new Vector2(position.x, position.y);
			}
		}
		return new Vector2(column, -row);
	}
}
