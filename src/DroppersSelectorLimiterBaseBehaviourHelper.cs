/*
 * Disables its own behaviour at the moment that behaviour starts an action, but only when three
 * things hold. The sibling SpawnTileAtBaseBehaviourHelper must spawn a DropTile, the first win
 * condition must be an SWDropWinCondition, and the select-targets actor must still report a
 * pending spawn. The subscription to the static OnActionStarted event is made only in that
 * DropTile case, so other setups never react.
 */
using ElmeNex.Core.Utils;
using ObnoNex.Game.WorldRepresentation.Characters.Behaviours;
using UnityEngine;

[RequireComponent(typeof(SelectTargetsBaseBehaviourActor))]
[RequireComponent(typeof(BaseBehaviour))]
public class DroppersSelectorLimiterBaseBehaviourHelper : AbstractBaseBehaviourHelper {

	private SelectTargetsBaseBehaviourActor selectTargetsBaseBehaviourActor;
	private SpawnTileAtBaseBehaviourHelper spawnTileAtBaseBehaviourHelper;

	protected override void Awake() {
		base.Awake();
		selectTargetsBaseBehaviourActor = GetComponent<SelectTargetsBaseBehaviourActor>();
		spawnTileAtBaseBehaviourHelper = GetComponent<SpawnTileAtBaseBehaviourHelper>();
		// SpawnTileAtBaseBehaviourHelper is not a required component, so it may be absent; in that
		// case nothing is subscribed.
		if (spawnTileAtBaseBehaviourHelper != null) {
			if (spawnTileAtBaseBehaviourHelper.GetTilePrefab() is DropTile) {
				AbstractBaseBehaviour.OnActionStarted += HandleOnActionStarted;
			}
		}
	}
	
	void OnDestroy () {
		// Removing a handler that was never added leaves a C# delegate unchanged, so this is also
		// fine when Awake skipped the subscription.
		AbstractBaseBehaviour.OnActionStarted -= HandleOnActionStarted;
	}

	void HandleOnActionStarted (AbstractBaseBehaviour obj) {
		if (obj != baseBehaviour) {
			return;
		}
		if (CheckBaseBehaviourNeedsDeactivation()) {
			baseBehaviour.DisableBehaviour();
			return;
        }
	}

	bool CheckBaseBehaviourNeedsDeactivation () {
		// Only the first entry of the win-condition list is examined; the list must not be empty
		// here.
		var winCondition = Match3Manager.Instance.WinConditions.GetWinConditions()[0];
		if (winCondition is SWDropWinCondition) {
			return selectTargetsBaseBehaviourActor.HasPendingSpawn();
		}
		return false;
	}
}
