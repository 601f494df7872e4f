using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Where a rectangular cage panel goes (top-left cell and size in cells), how many hits it takes,
/// its layer and art variant.
/// </summary>
[System.Serializable]
public class CagePanelConfiguration
{
	public int originRow;
	public int originColumn;
	public int horizontalSize = 1;
	public int verticalSize = 1;
	public int lives = 1;
	public int layer;
	public int variant;
	public bool isMagnetPriority;
}

/// <summary>
/// A cage panel of any shape: the pieces it covers (or the zones that hold them when useZones),
/// their bounding rows and columns, its hits, layer and where its counter sits.
/// </summary>
[System.Serializable]
public class IrregularCagePanelConfiguration
{
	public bool useZones;
	public List<BoardZone> zones = new List<BoardZone>();
	public List<AbstractBoardPiece> pieces = new List<AbstractBoardPiece>();
	public int minRow;
	public int maxRow;
	public int minCol;
	public int maxCol;
	public int lives = 1;
	public int layer;
	public Vector3 uiCounterPositionOffset;
}
