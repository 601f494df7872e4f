/*
 * Serializable row and column pair identifying one board cell.
 */
namespace LevelLayoutEditor.Data
{
	[System.Serializable]
	public sealed class CellPos
	{
		public int Row;
		public int Col;
	}
}
