/*
 * Flow step whose condition is always true. It locks input under the MapFlowAction context and
 * asks the reward controller to check rewards for the current map. When the static
 * OnRewardsCompleted event fires, it removes its handler, lifts the lock and completes.
 */
using System.Collections;
using ElmeNex.Core.Utils;

using ObnoNex.AppManager;
using ObnoNex.RewardsSystem;
using ObnoNex.UI.Windows;

	public class ShowRewards : FlowAction
	{
		~ShowRewards()
		{
			RewardController.OnRewardsCompleted -= OnRewardsCompleted;
		}

		protected override void Init()
		{

		}

		protected override IEnumerator CheckCondition(System.Action<bool> hasToRun)
		{
			hasToRun(true);
			yield return null;
		}

		protected override void Action()
		{
			RewardController.OnRewardsCompleted += OnRewardsCompleted;
			// The lock stays in place until OnRewardsCompleted runs.
			Singleton<InputManager>.Instance.AddLockContext(InputManagerLockContext.MapFlowAction);
			Singleton<DordaTo>.Instance.rewardController.CheckRewards(Singleton<DordaTo>.Instance.memoryCard.user.GetCurrentMap());
		}

		private void OnRewardsCompleted()
		{
			RewardController.OnRewardsCompleted -= OnRewardsCompleted;
			Singleton<InputManager>.Instance.RemoveLockContext(InputManagerLockContext.MapFlowAction);
			ActionCompleted();
		}
	}
