using System;

/// <summary>
/// A kind of tile a SelectTargets actor looks for: by colour (optionally only normal tiles of it) or
/// by type.
/// </summary>
[Serializable]
public class SpecificSenderData
{
	public bool isByColor;
	[Colors] public int specificColor;
	public bool ifByColorOnlyNormals = true;
	[TileType] public int tileType = TileType.Normal;
}

/// <summary>
/// A zone of the board where a SelectTargets actor may pick its targets.
/// </summary>
[Serializable]
public class FilterInZone
{
	public BoardZone zone = new BoardZone();

	public bool IsPieceInrange(BoardCoord position)
	{
		return zone != null && zone.Contains(position);
	}
}
