/// <summary>
/// A special tile to create where a match happened: the tile of the match it appears on (its
/// matchedWithTiles are the tiles that merge into it) and the type and colour of the new tile.
/// </summary>
public class SpawnAction
{
	public AbstractTile tile;
	public int tileType;
	public int tileColor;

	public SpawnAction(AbstractTile tile, int tileType, int tileColor)
	{
		this.tile = tile;
		this.tileType = tileType;
		this.tileColor = tileColor;
	}
}
