using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The grid of one board: numRows x numColumns cells, each holding its board piece (null for a cell
/// the level leaves out). Row 0 is the top row. Compacting a row or column takes its pieces out of
/// play (tiles destroyed, nothing falls into them) and expanding gives them back.
/// </summary>
public class BoardData
{
	public int numRows;
	public int numColumns;

	private AbstractBoardPiece[,] pieces;

	/// <summary>
	/// Rows and columns currently compacted; a compacted line can only be expanded back.
	/// </summary>
	private readonly HashSet<int> compactedRows = new HashSet<int>();
	private readonly HashSet<int> compactedColumns = new HashSet<int>();

	public BoardData(int _numRows, int _numColumns)
	{
		numRows = _numRows;
		numColumns = _numColumns;
		pieces = new AbstractBoardPiece[_numRows, _numColumns];
	}

	#region Access
	/// <summary>
	/// Out-of-range cells read as null and ignore writes, so neighbour lookups at the edges need no
	/// extra checks.
	/// </summary>
	public AbstractBoardPiece this[int row, int col]
	{
		get
		{
			if (!IsValidPos(row, col))
			{
				return null;
			}
			return pieces[row, col];
		}
		set
		{
			if (IsValidPos(row, col))
			{
				pieces[row, col] = value;
			}
		}
	}

	public AbstractBoardPiece this[BoardCoord coord]
	{
		get { return this[coord.row, coord.col]; }
		set { this[coord.row, coord.col] = value; }
	}

	public bool IsValidPos(int row, int col)
	{
		return row >= 0 && row < numRows && col >= 0 && col < numColumns;
	}

	/// <summary>
	/// Positions kept in vectors are floored, so (2.0, 3.0) is cell [2, 3].
	/// </summary>
	public bool IsValidPos(float row, float col)
	{
		return IsValidPos(Mathf.FloorToInt(row), Mathf.FloorToInt(col));
	}

	public bool IsValidPos(BoardCoord coord)
	{
		return IsValidPos(coord.row, coord.col);
	}

	/// <summary>
	/// Runs the action on every piece of the board, row by row, skipping empty cells.
	/// </summary>
	public void ApplyActionToAll(Action<AbstractBoardPiece> action)
	{
		if (action == null)
		{
			return;
		}
		for (int row = 0; row < numRows; row++)
		{
			for (int col = 0; col < numColumns; col++)
			{
				AbstractBoardPiece piece = pieces[row, col];
				if (piece != null)
				{
					action(piece);
				}
			}
		}
	}

	public List<AbstractBoardPiece> GetAllPieces()
	{
		List<AbstractBoardPiece> result = new List<AbstractBoardPiece>();
		ApplyActionToAll(result.Add);
		return result;
	}

	/// <summary>
	/// Every tile sitting on a piece of this board, row by row from the top.
	/// </summary>
	public List<AbstractTile> GetAllTilesInBoard()
	{
		List<AbstractTile> result = new List<AbstractTile>();
		ApplyActionToAll(piece =>
		{
			if (piece.Tile != null)
			{
				result.Add(piece.Tile);
			}
		});
		return result;
	}
	#endregion

	#region Compact / Expand

	/// <summary>
	/// Takes a row out of play. False when the row is outside the board or already compacted.
	/// </summary>
	public bool CompactRow(int row)
	{
		if (row < 0 || row >= numRows || compactedRows.Contains(row))
		{
			return false;
		}
		compactedRows.Add(row);
		for (int col = 0; col < numColumns; col++)
		{
			SetCompacted(this[row, col], true);
		}
		OnStructureChanged();
		return true;
	}

	public bool CompactColumn(int col)
	{
		if (col < 0 || col >= numColumns || compactedColumns.Contains(col))
		{
			return false;
		}
		compactedColumns.Add(col);
		for (int row = 0; row < numRows; row++)
		{
			SetCompacted(this[row, col], true);
		}
		OnStructureChanged();
		return true;
	}

	/// <summary>
	/// Gives a compacted row back. A cell also inside a compacted column stays out of play.
	/// </summary>
	public bool ExpandRow(int row)
	{
		if (!compactedRows.Contains(row))
		{
			return false;
		}
		compactedRows.Remove(row);
		for (int col = 0; col < numColumns; col++)
		{
			if (!compactedColumns.Contains(col))
			{
				SetCompacted(this[row, col], false);
			}
		}
		OnStructureChanged();
		return true;
	}

	public bool ExpandColumn(int col)
	{
		if (!compactedColumns.Contains(col))
		{
			return false;
		}
		compactedColumns.Remove(col);
		for (int row = 0; row < numRows; row++)
		{
			if (!compactedRows.Contains(row))
			{
				SetCompacted(this[row, col], false);
			}
		}
		OnStructureChanged();
		return true;
	}

	private void SetCompacted(AbstractBoardPiece piece, bool compacted)
	{
		Match3BoardPiece m3Piece = piece as Match3BoardPiece;
		if (m3Piece != null)
		{
			m3Piece.SetCompacted(compacted);
		}
	}

	/// <summary>
	/// Links follow the new shape, borders are redrawn and the board settles again.
	/// </summary>
	private void OnStructureChanged()
	{
		ApplyActionToAll(piece =>
		{
			Match3BoardPiece m3Piece = piece as Match3BoardPiece;
			if (m3Piece != null)
			{
				m3Piece.UpdateLinks();
			}
		});
		Match3BoardRenderer.LaunchEventBordersNeedRecalculation();
		if (Match3Manager.IsInstanceValid && Match3Manager.Instance.logic != null)
		{
			Match3Manager.Instance.logic.IsBoardStable = false;
			Match3Manager.Instance.logic.TryCheckStableBoard();
		}
	}
	#endregion
}
