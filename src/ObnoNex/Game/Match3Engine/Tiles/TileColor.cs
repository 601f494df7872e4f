/// <summary>
/// Colour values with a meaning of their own in tile infos: random (0) is any generic colour.
/// </summary>
public static class TileColor
{
	public const int random = 0;
}
