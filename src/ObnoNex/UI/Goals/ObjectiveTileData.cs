/// <summary>
/// A tile the level or a character wants: its type, its colour (0 for any) and how many, as its callers build it for
/// ObjetiveHelper; nothing in the game reads them back.
/// </summary>
[System.Serializable]
public class ObjectiveTileData
{
	public ObjectiveTileData(int _tileType, int _tileColor, int _quantity)
	{
	}
}
