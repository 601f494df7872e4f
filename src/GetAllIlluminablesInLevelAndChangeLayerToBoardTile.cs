/*
 * When Unity calls Reset in the editor, it moves every layered board piece below this object,
 * inactive ones included, onto the BoardTile layer and then removes itself.
 */
using UnityEngine;

public class GetAllIlluminablesInLevelAndChangeLayerToBoardTile : MonoBehaviour
{
	public void Reset ()
	{
		LayeredBoardPiece[] tiles = this.GetComponentsInChildren<LayeredBoardPiece> (true);
		// The layer index is looked up once, before the loop, and reused for every piece.
		int boardTileLayer = LayerMask.NameToLayer ("BoardTile");
		foreach (LayeredBoardPiece tile in tiles)
		{
			tile.gameObject.layer = boardTileLayer;
		}

		DestroyImmediate (this, true);
	}
}
