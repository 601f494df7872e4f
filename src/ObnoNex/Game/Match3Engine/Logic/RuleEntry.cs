/// <summary>
/// One entry of a tile spawn rule: a tile type, its colour (0 for one of the board's generic
/// colours, picked when spawning) and its weight among the rule's entries.
/// </summary>
[System.Serializable]
public class RuleEntry
{
	/// <summary>
	/// Tile types of the special tiles, for code that spawns or combines them by kind.
	/// </summary>
	public enum SpecialTiles
	{
		ROW = TileType.HorizontalDirectional,
		COLUMN = TileType.VerticalDirectional,
		BOMB = TileType.Bomb,
		COLOR_BOMB = TileType.ColorBomb,
		ROCKET_BOMB = TileType.CrystalBomb,
		COLOR_BURST = TileType.plusShape
	}

	/// <summary>
	/// The generic colours a board can use, in order; the board takes the first
	/// maximumNumBoardColors of them. A level may give its own (BoardInfo.Colors).
	/// </summary>
	public static int[] genericColors = new int[] { 1, 2, 3, 4, 5, 6 };

	[TileType]
	public int tileType = TileType.Normal;
	[Colors]
	public int tileColor = 0;
	public float probability = 1f;

	public RuleEntry()
	{
	}

	public RuleEntry(int _tileType, int _tileColor, float _probability)
	{
		tileType = _tileType;
		tileColor = _tileColor;
		probability = _probability;
	}
}
