using System;
using System.Collections.Generic;

/// <summary>
/// The match a board tutorial asks for: the tiles placed on the board for it, the tile the player
/// moves and the cell it is moved to. Cells are (row, col) of the board, row 0 at the top.
/// </summary>
[Serializable]
public class TutorialBoardConfig
{
	/// <summary>
	/// Tiles placed for the match (besides the one to move).
	/// </summary>
	public List<TutorialTileConfig> tutorialTiles = new List<TutorialTileConfig>();

	/// <summary>
	/// The tile the player has to move; null when the tutorial asks for no move.
	/// </summary>
	public TutorialTileConfig tutorialTileToMove;

	/// <summary>
	/// The cell the tile to move goes to (a neighbour of it).
	/// </summary>
	public int targetRow;
	public int targetCol;

	/// <summary>
	/// Other cells shown in front of the dark layer with the tiles of the match.
	/// </summary>
	public List<TutorialTileLayerInfo> highlightedTiles = new List<TutorialTileLayerInfo>();

	/// <summary>
	/// Seconds without a move before the hand shows the move again.
	/// </summary>
	public float hintDelay = 5f;

	/// <summary>
	/// Every cell the match involves: its tiles, the tile to move and its target.
	/// </summary>
	public List<TutorialTileLayerInfo> GetInvolvedTiles()
	{
		List<TutorialTileLayerInfo> cells = new List<TutorialTileLayerInfo>();
		if (tutorialTiles != null)
		{
			foreach (TutorialTileConfig tile in tutorialTiles)
			{
				AddCell(cells, tile != null ? tile.ToLayerInfo() : null);
			}
		}
		if (tutorialTileToMove != null)
		{
			AddCell(cells, tutorialTileToMove.ToLayerInfo());
			AddCell(cells, new TutorialTileLayerInfo(targetRow, targetCol));
		}
		if (highlightedTiles != null)
		{
			foreach (TutorialTileLayerInfo cell in highlightedTiles)
			{
				AddCell(cells, cell);
			}
		}
		return cells;
	}

	private static void AddCell(List<TutorialTileLayerInfo> cells, TutorialTileLayerInfo cell)
	{
		if (cell != null && !cells.Contains(cell))
		{
			cells.Add(cell);
		}
	}
}

/// <summary>
/// A tile of a tutorial match: its cell, type and colour (0 keeps the colour of the tile there).
/// </summary>
[Serializable]
public class TutorialTileConfig
{
	public int row;
	public int col;
	[TileType] public int tileType = TileType.Normal;
	[Colors] public int tileColor;

	public TutorialTileLayerInfo ToLayerInfo()
	{
		return new TutorialTileLayerInfo(row, col);
	}
}
