/*
 * When Unity calls Reset in the editor, it clears canRegen on every blocker tile below this
 * object, inactive ones included, and then removes itself.
 */
using UnityEngine;

public class GetAllBlockersInLevelAndChangeRegenToFalse : MonoBehaviour
{
	public void Reset ()
	{
		BlockerTile[] tiles = this.GetComponentsInChildren<BlockerTile> (true);

		foreach (BlockerTile tile in tiles)
		{
			tile.canRegen = false;
		}

		DestroyImmediate (this, true);
	}
}
