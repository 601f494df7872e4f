/*
 * Instantiates the configured soft-coin reward prefab and runs its tutorial execution path. The
 * prefab must carry a SoftCoinsReward component, and the step finishes at once.
 */
using ElmeNex.Core.Utils;
using ObnoNex.RewardsSystem.Rewards;
using UnityEngine;

public class SpawnSoftCoinTutorialItem : AbstractTutorialItem
{
	public GameObject softCoinReward;

	public override void PlayTutorial()
	{
		GameObject obj = Object.Instantiate(softCoinReward);
		SoftCoinsReward component = obj.GetComponent<SoftCoinsReward>();
		component.ExecuteForTutorial();
	}

	public override bool IsPlayingTutorial()
	{
		return false;
	}
}
