/*
 * Holds a buried symbol's origin cell, sizes and variant; ToGameOject passes them to
 * SymbolCreation with vertical size before horizontal.
 */
namespace LevelLayoutEditor.Data
{
	[System.Serializable]
	public class BurriedSymbolInfo
	{
		public int OriginRow;
		
		public int OriginCol;
		
		public int HorizontalSize;
		
		public int VerticalSize;
		
		public int Variant;
		
		public SymbolCreation ToGameOject()
		{
			SymbolCreation symbolCreation = new SymbolCreation(OriginRow, OriginCol, VerticalSize, HorizontalSize, Variant);
			return symbolCreation;
		}
	}
}
