using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A move that would make a line: moving toMoveTile in directionToMove lines up matcheableTiles
/// (toMoveTile included, at its new place).
/// </summary>
public class PossibleMatch
{
	public AbstractTile toMoveTile;
	public DirectionToMoveTile directionToMove;
	public List<AbstractTile> matcheableTiles = new List<AbstractTile>();

	public PossibleMatch(AbstractTile _toMoveTile, DirectionToMoveTile _directionToMove, List<AbstractTile> _matcheableTiles)
	{
		toMoveTile = _toMoveTile;
		directionToMove = _directionToMove;
		matcheableTiles = _matcheableTiles ?? new List<AbstractTile>();
	}
}

/// <summary>
/// One group of matched tiles: lines of three or more of the same colour, joined when they share
/// tiles (L and T shapes).
/// </summary>
public class MatchGroup
{
	public List<AbstractTile> tiles = new List<AbstractTile>();
	public int longestHorizontal;
	public int longestVertical;
	public AbstractTile origin;

	/// <summary>
	/// A cross of lines or a line of five is a bomb, a line of four a directional, else a normal match.
	/// </summary>
	public KindOfMatch Kind
	{
		get
		{
			if ((longestHorizontal >= 3 && longestVertical >= 3) || longestHorizontal >= 5 || longestVertical >= 5)
			{
				return KindOfMatch.Bomb;
			}
			if (longestHorizontal == 4 || longestVertical == 4)
			{
				return KindOfMatch.Directional;
			}
			return KindOfMatch.Normal;
		}
	}
}

/// <summary>
/// Finds lines of three or more tiles of the same colour on the active board, and the moves that
/// would make one. Only tiles at rest count: matchable, on their piece, not moving, switching,
/// matched or being destroyed.
/// </summary>
[Serializable]
public class MatchesFinder
{
	/// <summary>
	/// Raised for every group found, before its tiles are destroyed: (tiles, kind, origin tile).
	/// </summary>
	public static event Action<List<AbstractTile>, KindOfMatch, AbstractTile> OnMatchFound;

	/// <summary>
	/// Tiles of the last groups found (being destroyed).
	/// </summary>
	[NonSerialized]
	public List<AbstractTile> lastFoundMatches = new List<AbstractTile>();

	#region Tile rules
	/// <summary>
	/// A tile that may take part in a line now.
	/// </summary>
	public static bool IsMatchableTile(AbstractTile tile, bool ignoreSwitching = false)
	{
		if (tile == null || !tile.CanBeMatched || !tile.isDestructible || tile.isDestroying || tile.IsMatched || tile.tileColor <= 0)
		{
			return false;
		}
		if (!ignoreSwitching && tile.isTileSwitching)
		{
			return false;
		}
		if (tile.IsMoving || (tile.gravity != null && tile.gravity.hasActiveGravity))
		{
			return false;
		}
		AbstractBoardPiece piece = tile.BoardPiece;
		return piece != null && piece.Tile == tile && !piece.IsBlocked;
	}

	private static AbstractTile MatchableAt(BoardData data, int row, int col, bool ignoreSwitching)
	{
		AbstractBoardPiece piece = data[row, col];
		if (piece == null)
		{
			return null;
		}
		AbstractTile tile = piece.Tile;
		return IsMatchableTile(tile, ignoreSwitching) ? tile : null;
	}
	#endregion

	#region Matches
	/// <summary>
	/// Every group of matched tiles on the board. preferredOrigins (the switched tiles) become the
	/// origin of the groups they are in.
	/// </summary>
	public List<MatchGroup> FindMatches(BoardData data, bool ignoreSwitching = false, params AbstractTile[] preferredOrigins)
	{
		List<MatchGroup> groups = new List<MatchGroup>();
		if (data == null)
		{
			return groups;
		}

		Dictionary<AbstractTile, MatchGroup> groupOf = new Dictionary<AbstractTile, MatchGroup>();
		List<List<AbstractTile>> lines = new List<List<AbstractTile>>();
		List<bool> lineIsHorizontal = new List<bool>();

		// Horizontal runs
		for (int row = 0; row < data.numRows; row++)
		{
			int col = 0;
			while (col < data.numColumns)
			{
				List<AbstractTile> run = GetRun(data, row, col, 0, 1, ignoreSwitching);
				if (run.Count >= 3)
				{
					lines.Add(run);
					lineIsHorizontal.Add(true);
				}
				col += Mathf.Max(1, run.Count);
			}
		}

		// Vertical runs
		for (int col = 0; col < data.numColumns; col++)
		{
			int row = 0;
			while (row < data.numRows)
			{
				List<AbstractTile> run = GetRun(data, row, col, 1, 0, ignoreSwitching);
				if (run.Count >= 3)
				{
					lines.Add(run);
					lineIsHorizontal.Add(false);
				}
				row += Mathf.Max(1, run.Count);
			}
		}

		// Lines sharing a tile make one group
		for (int i = 0; i < lines.Count; i++)
		{
			List<AbstractTile> line = lines[i];
			MatchGroup group = null;
			foreach (AbstractTile tile in line)
			{
				MatchGroup existing;
				if (groupOf.TryGetValue(tile, out existing))
				{
					if (group == null)
					{
						group = existing;
					}
					else if (existing != group)
					{
						Merge(group, existing, groupOf);
						groups.Remove(existing);
					}
				}
			}
			if (group == null)
			{
				group = new MatchGroup();
				groups.Add(group);
			}
			foreach (AbstractTile tile in line)
			{
				if (!group.tiles.Contains(tile))
				{
					group.tiles.Add(tile);
					groupOf[tile] = group;
				}
			}
			if (lineIsHorizontal[i])
			{
				group.longestHorizontal = Mathf.Max(group.longestHorizontal, line.Count);
			}
			else
			{
				group.longestVertical = Mathf.Max(group.longestVertical, line.Count);
			}
		}

		foreach (MatchGroup group in groups)
		{
			group.origin = ChooseOrigin(group, preferredOrigins);
		}
		return groups;
	}

	/// <summary>
	/// The same-colour run starting at the cell, going along (dRow, dCol).
	/// </summary>
	private static List<AbstractTile> GetRun(BoardData data, int row, int col, int dRow, int dCol, bool ignoreSwitching)
	{
		List<AbstractTile> run = new List<AbstractTile>();
		AbstractTile first = MatchableAt(data, row, col, ignoreSwitching);
		if (first == null)
		{
			return run;
		}
		run.Add(first);
		int r = row + dRow;
		int c = col + dCol;
		while (data.IsValidPos(r, c))
		{
			AbstractTile next = MatchableAt(data, r, c, ignoreSwitching);
			if (next == null || next.tileColor != first.tileColor)
			{
				break;
			}
			run.Add(next);
			r += dRow;
			c += dCol;
		}
		return run;
	}

	private static void Merge(MatchGroup into, MatchGroup from, Dictionary<AbstractTile, MatchGroup> groupOf)
	{
		foreach (AbstractTile tile in from.tiles)
		{
			if (!into.tiles.Contains(tile))
			{
				into.tiles.Add(tile);
			}
			groupOf[tile] = into;
		}
		into.longestHorizontal = Mathf.Max(into.longestHorizontal, from.longestHorizontal);
		into.longestVertical = Mathf.Max(into.longestVertical, from.longestVertical);
	}

	/// <summary>
	/// A switched tile in the group, else the tile where lines cross, else the middle one.
	/// </summary>
	private static AbstractTile ChooseOrigin(MatchGroup group, AbstractTile[] preferredOrigins)
	{
		if (preferredOrigins != null)
		{
			foreach (AbstractTile preferred in preferredOrigins)
			{
				if (preferred != null && group.tiles.Contains(preferred))
				{
					return preferred;
				}
			}
		}
		if (group.longestHorizontal >= 3 && group.longestVertical >= 3)
		{
			foreach (AbstractTile tile in group.tiles)
			{
				BoardCoord pos = tile.BoardPiece.BoardPosition;
				int sameRow = 0;
				int sameCol = 0;
				foreach (AbstractTile other in group.tiles)
				{
					BoardCoord otherPos = other.BoardPiece.BoardPosition;
					if (otherPos.row == pos.row) sameRow++;
					if (otherPos.col == pos.col) sameCol++;
				}
				if (sameRow >= 3 && sameCol >= 3)
				{
					return tile;
				}
			}
		}
		return group.tiles[group.tiles.Count / 2];
	}

	/// <summary>
	/// Marks the tiles of the groups as matched (each knows its group) and announces each group.
	/// The caller destroys them.
	/// </summary>
	public void MarkMatches(List<MatchGroup> groups)
	{
		lastFoundMatches.RemoveAll(tile => tile == null || !tile.IsMatched);
		foreach (MatchGroup group in groups)
		{
			foreach (AbstractTile tile in group.tiles)
			{
				tile.IsMatched = true;
				tile.matchedWithTiles = new List<AbstractTile>(group.tiles);
				if (!lastFoundMatches.Contains(tile))
				{
					lastFoundMatches.Add(tile);
				}
			}
		}
		foreach (MatchGroup group in groups)
		{
			if (OnMatchFound != null)
			{
				OnMatchFound(group.tiles, group.Kind, group.origin);
			}
		}
	}

	/// <summary>
	/// True when the tile is part of a line of three on the board now.
	/// </summary>
	public bool IsTileInMatch(BoardData data, AbstractTile tile, bool ignoreSwitching = false)
	{
		return GetLinesThrough(data, tile, ignoreSwitching).Count > 0;
	}

	/// <summary>
	/// The tiles lined up with the tile (itself included) in each direction that makes a line.
	/// </summary>
	public List<AbstractTile> GetLinesThrough(BoardData data, AbstractTile tile, bool ignoreSwitching = false)
	{
		List<AbstractTile> result = new List<AbstractTile>();
		if (data == null || !IsMatchableTile(tile, ignoreSwitching))
		{
			return result;
		}
		BoardCoord pos = tile.BoardPiece.BoardPosition;
		AddLine(data, pos, tile.tileColor, 0, 1, ignoreSwitching, result, null);
		AddLine(data, pos, tile.tileColor, 1, 0, ignoreSwitching, result, null);
		if (result.Count > 0 && !result.Contains(tile))
		{
			result.Insert(0, tile);
		}
		return result;
	}

	/// <summary>
	/// Adds the line through pos along one axis when it reaches three; colorAt overrides the colour
	/// read at some cells (to test a switch without doing it).
	/// </summary>
	private static void AddLine(BoardData data, BoardCoord pos, int color, int dRow, int dCol, bool ignoreSwitching, List<AbstractTile> result, Func<int, int, AbstractTile> tileAt)
	{
		List<AbstractTile> line = new List<AbstractTile>();
		for (int sign = -1; sign <= 1; sign += 2)
		{
			int r = pos.row + dRow * sign;
			int c = pos.col + dCol * sign;
			while (data.IsValidPos(r, c))
			{
				AbstractTile other = tileAt != null ? tileAt(r, c) : MatchableAt(data, r, c, ignoreSwitching);
				if (other == null || other.tileColor != color)
				{
					break;
				}
				line.Add(other);
				r += dRow * sign;
				c += dCol * sign;
			}
		}
		if (line.Count >= 2)
		{
			foreach (AbstractTile other in line)
			{
				if (!result.Contains(other))
				{
					result.Add(other);
				}
			}
		}
	}
	#endregion

	#region Possible matches
	/// <summary>
	/// Every move that lines up three or more tiles: one entry per tile and direction. clearList
	/// empties the list first.
	/// </summary>
	public void FindPossibleMatches(ref List<PossibleMatch> possibleMatches, bool clearList)
	{
		if (possibleMatches == null)
		{
			possibleMatches = new List<PossibleMatch>();
		}
		if (clearList)
		{
			possibleMatches.Clear();
		}

		BoardData data = Match3Manager.IsInstanceValid ? Match3Manager.Instance.boardData : null;
		if (data == null)
		{
			return;
		}

		for (int row = 0; row < data.numRows; row++)
		{
			for (int col = 0; col < data.numColumns; col++)
			{
				Match3BoardPiece piece = data[row, col] as Match3BoardPiece;
				if (piece == null || !IsMovableTile(piece.Tile))
				{
					continue;
				}
				TryAddPossibleMatch(data, piece, Match3BoardPiece.LinkType.Top, DirectionToMoveTile.Up, possibleMatches);
				TryAddPossibleMatch(data, piece, Match3BoardPiece.LinkType.Right, DirectionToMoveTile.Right, possibleMatches);
				TryAddPossibleMatch(data, piece, Match3BoardPiece.LinkType.Bottom, DirectionToMoveTile.Down, possibleMatches);
				TryAddPossibleMatch(data, piece, Match3BoardPiece.LinkType.Left, DirectionToMoveTile.Left, possibleMatches);
			}
		}
	}

	public bool HasPossibleMatches()
	{
		List<PossibleMatch> possibleMatches = new List<PossibleMatch>();
		FindPossibleMatches(ref possibleMatches, true);
		return possibleMatches.Count > 0;
	}

	/// <summary>
	/// A tile the player may switch.
	/// </summary>
	public static bool IsMovableTile(AbstractTile tile)
	{
		return tile != null && tile.IsUserMoveable && !tile.isDestroying && !tile.IsMoving && !tile.isTileSwitching
			&& tile.BoardPiece != null && tile.BoardPiece.Tile == tile && !tile.BoardPiece.IsBlocked;
	}

	private void TryAddPossibleMatch(BoardData data, Match3BoardPiece piece, Match3BoardPiece.LinkType link, DirectionToMoveTile direction, List<PossibleMatch> possibleMatches)
	{
		Match3BoardPiece target = piece.GetNeighbor(link);
		if (target == null || target.IsEmpty || !IsMovableTile(target.Tile))
		{
			return;
		}

		AbstractTile moved = piece.Tile;
		AbstractTile other = target.Tile;

		// Two special tiles switched together always act.
		if (moved.isTrigger && other.isTrigger)
		{
			possibleMatches.Add(new PossibleMatch(moved, direction, new List<AbstractTile> { moved, other }));
			return;
		}

		if (!moved.CanBeMatched || moved.tileColor <= 0)
		{
			return;
		}

		// Colours as they would be after the switch.
		BoardCoord from = piece.BoardPosition;
		BoardCoord to = target.BoardPosition;
		Func<int, int, AbstractTile> tileAt = (r, c) =>
		{
			if (r == to.row && c == to.col)
			{
				return moved;
			}
			if (r == from.row && c == from.col)
			{
				return IsMatchableTile(other) ? other : null;
			}
			return MatchableAt(data, r, c, false);
		};

		List<AbstractTile> lined = new List<AbstractTile>();
		AddLine(data, to, moved.tileColor, 0, 1, false, lined, tileAt);
		AddLine(data, to, moved.tileColor, 1, 0, false, lined, tileAt);
		if (lined.Count >= 2)
		{
			lined.Insert(0, moved);
			possibleMatches.Add(new PossibleMatch(moved, direction, lined));
		}
	}
	#endregion
}
