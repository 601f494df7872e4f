using UnityEngine;

/// <summary>
/// A cell of the board: row 0 is the top row, column 0 the left column. (-1, -1) means "not on a board".
/// </summary>
[System.Serializable]
public struct BoardCoord
{
	public int row;
	public int col;

	public static readonly BoardCoord Invalid = new BoardCoord(-1, -1);

	public BoardCoord(int _row, int _col)
	{
		row = _row;
		col = _col;
	}

	public bool IsValid
	{
		get { return row >= 0 && col >= 0; }
	}

	/// <summary>
	/// x holds the row and y the column, the order the board data indexer takes.
	/// </summary>
	public Vector2 ToVector2()
	{
		return new Vector2(row, col);
	}

	public static bool operator ==(BoardCoord a, BoardCoord b)
	{
		return a.row == b.row && a.col == b.col;
	}

	public static bool operator !=(BoardCoord a, BoardCoord b)
	{
		return !(a == b);
	}

	public override bool Equals(object obj)
	{
		return obj is BoardCoord && this == (BoardCoord)obj;
	}

	public override int GetHashCode()
	{
		return (row * 397) ^ col;
	}

	public override string ToString()
	{
		return string.Format("[{0}, {1}]", row, col);
	}
}

/// <summary>
/// A rectangle of cells, both corners included.
/// </summary>
[System.Serializable]
public class BoardZone
{
	public int rangeOriginRow;
	public int rangeOriginCol;
	public int rangeEndRow;
	public int rangeEndCol;

	public BoardZone()
	{
	}

	public BoardZone(int _rangeOriginRow, int _rangeOriginCol, int _rangeEndRow, int _rangeEndCol)
	{
		rangeOriginRow = _rangeOriginRow;
		rangeOriginCol = _rangeOriginCol;
		rangeEndRow = _rangeEndRow;
		rangeEndCol = _rangeEndCol;
	}

	public bool Contains(int row, int col)
	{
		return row >= Mathf.Min(rangeOriginRow, rangeEndRow) && row <= Mathf.Max(rangeOriginRow, rangeEndRow)
			&& col >= Mathf.Min(rangeOriginCol, rangeEndCol) && col <= Mathf.Max(rangeOriginCol, rangeEndCol);
	}

	public bool Contains(BoardCoord coord)
	{
		return Contains(coord.row, coord.col);
	}
}
