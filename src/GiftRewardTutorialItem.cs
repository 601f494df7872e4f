/*
 * Builds a reward from the configured name, quantity and family, passing the family as its enum
 * name string, and hands it to the reward controller; the step reports finished immediately.
 */
using ElmeNex.Core.Utils;
using ObnoNex.AppManager;
using ObnoNex.RewardsSystem;

public class GiftRewardTutorialItem : AbstractTutorialItem
{
	[PossibleRewardsAttribute]
	public string rewardName;

	public int quantity;

	public FamilyRewards family;

	public override void PlayTutorial()
	{
		Reward reward = new Reward(rewardName, quantity, family.ToString());
		DordaTo.Instance.rewardController.GiveReward(reward);
	}

	public override bool IsPlayingTutorial()
	{
		return false;
	}
}
