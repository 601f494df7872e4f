/*
 * Destroys the tile on a target piece when the static BaseBehaviour.OnTileDestructionNeeded event
 * names this object's own baseBehaviour. The event is shared by every BaseBehaviour, so the
 * handler filters by reference first. isNormalDestruction chooses between the tile's full Destroy
 * call and removing only its GameObject.
 */
using UnityEngine;
using ElmeNex.Core.Utils;

[RequireComponent(typeof(BaseBehaviour))]
[RequireComponent(typeof(SelectTargetsBaseBehaviourActor))]
public class DestroyTileAtBaseBehaviourHelper : AbstractBaseBehaviourHelper {

	public bool isNormalDestruction;

	protected override void Awake() {
		base.Awake();
		BaseBehaviour.OnTileDestructionNeeded += HandleOnTileDestructionNeeded;
	}

	void OnDestroy () {
		BaseBehaviour.OnTileDestructionNeeded -= HandleOnTileDestructionNeeded;
	}

	void HandleOnTileDestructionNeeded (BaseBehaviour _baseBehaviour, AbstractBoardPiece targetPiece) {
		if (baseBehaviour == _baseBehaviour) {
			DestroyTileOnBoard(targetPiece);
		}
	}

	void DestroyTileOnBoard (AbstractBoardPiece targetPiece) {
		// A null piece, or a piece with no tile, is ignored.
		if (targetPiece != null && targetPiece.Tile != null) {
			if (isNormalDestruction) {
				targetPiece.Tile.Destroy(true, true, true, true);
			} else {
				targetPiece.Tile.DestroyGameObject();
			}
		}
	}
}
