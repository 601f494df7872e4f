/// <summary>
/// A tile the level or a character wants: its type, its colour (0 for any) and how many.
/// </summary>
[System.Serializable]
public class ObjectiveTileData
{
	[TileType]
	public int tileType;
	[Colors]
	public int tileColor;
	public int quantity;

	public ObjectiveTileData(int _tileType, int _tileColor, int _quantity)
	{
		tileType = _tileType;
		tileColor = _tileColor;
		quantity = _quantity;
	}
}
