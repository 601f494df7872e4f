/// <summary>
/// What is left of each objective of a goal: parallel arrays, index i is the same objective in all.
/// tileData is the tile colour when isByColor, else the tile type.
/// </summary>
public class WinConditionStatusData
{
	public bool[] isTile;
	public bool[] isByColor;
	public int[] tileData;
	public int[] remaining;

	public WinConditionStatusData(int length)
	{
		isTile = new bool[length];
		isByColor = new bool[length];
		tileData = new int[length];
		remaining = new int[length];
	}
}
