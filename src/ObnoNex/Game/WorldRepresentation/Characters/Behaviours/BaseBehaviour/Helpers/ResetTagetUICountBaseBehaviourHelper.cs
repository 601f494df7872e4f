using UnityEngine;

/// <summary>
/// When its BaseBehaviour's graphic reaches the target character (FinalLogic.ResetTargetUICount),
/// that character's counters start over: its turns and the tiles of its recipe.
/// </summary>
[RequireComponent(typeof(BaseBehaviour))]
public class ResetTagetUICountBaseBehaviourHelper : AbstractBaseBehaviourHelper
{
	/// <summary>
	/// Set by the thrower just before the logic runs.
	/// </summary>
	[HideInInspector]
	public BaseBehaviour targetBehaviour;

	protected override void Awake()
	{
		base.Awake();
		BaseBehaviour.OnResetTargetUICountNeeded += HandleOnResetTargetUICountNeeded;
	}

	private void OnDestroy()
	{
		BaseBehaviour.OnResetTargetUICountNeeded -= HandleOnResetTargetUICountNeeded;
	}

	private void HandleOnResetTargetUICountNeeded(BaseBehaviour behaviour)
	{
		if (behaviour != baseBehaviour || targetBehaviour == null)
		{
			return;
		}
		Component root = targetBehaviour.myCharacterBehaviour != null ? (Component)targetBehaviour.myCharacterBehaviour : targetBehaviour;
		foreach (TurnActionController turns in root.GetComponentsInChildren<TurnActionController>())
		{
			turns.SetTurnsNumber(turns.turnsNumber);
		}
		foreach (CollectTilesActionController collect in root.GetComponentsInChildren<CollectTilesActionController>())
		{
			collect.SetCurrentDestroyTiles(collect.tilePair.number);
		}
	}
}
