/*
 * Suppresses the animation of every reward about to execute while this step is active, and ends
 * the step once the reward controller reports its rewards completed. Both static event handlers
 * are attached in PlayTutorial and stay attached, even after the step finishes, until the object
 * is destroyed.
 */
using ElmeNex.Core.Utils;
using ObnoNex.RewardsSystem;
using ObnoNex.UI.Windows;
using UnityEngine;

public class DisableRewardAnimationTutorialItem : AbstractTutorialItem
{
	private bool finished;

	protected override void Awake()
	{
		base.Awake();
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		// Removing a handler that was never added does nothing, so this holds whether or not
		// PlayTutorial ran.
		RewardController.OnRewardsCompleted -= HandleOnRewardsCompleted;
		RewardController.OnBeforeExecute -= HandleOnBeforeExecute;
	}

	public override void PlayTutorial()
	{
		RewardController.OnBeforeExecute += HandleOnBeforeExecute;
		RewardController.OnRewardsCompleted += HandleOnRewardsCompleted;
	}

	public override bool IsPlayingTutorial()
	{
		return !finished;
	}

	private void HandleOnBeforeExecute(RewardBehaviour rewardBehaviour)
	{
		rewardBehaviour.disableAnimation = true;
	}

	private void HandleOnRewardsCompleted()
	{
		finished = true;
	}
}
