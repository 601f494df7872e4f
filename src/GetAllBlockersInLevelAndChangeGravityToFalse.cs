/*
 * When Unity calls Reset in the editor, it turns off gravity for every blocker tile below this
 * object, inactive ones included, and then removes itself.
 */
using UnityEngine;

public class GetAllBlockersInLevelAndChangeGravityToFalse : MonoBehaviour
{
    public void Reset ()
    {
		BlockerTile[] tiles = this.GetComponentsInChildren<BlockerTile> (true);

		foreach (BlockerTile tile in tiles)
		{
			tile.GetComponent<TileGravityController> ().AffectsGravity = false;
		}

		DestroyImmediate (this, true);
    }
}
