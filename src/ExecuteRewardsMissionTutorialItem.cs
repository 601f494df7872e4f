/*
 * Asks the missions manager to run the reward sequence for the configured mission id, optionally
 * showing the missions popup afterwards, and reports finished at once without waiting for it.
 */
using ElmeNex.Core.Utils;
using ObnoNex.AppManager;

public class ExecuteRewardsMissionTutorialItem : AbstractTutorialItem
{
	public string missionId;

	public bool showMissionsPopupOnFinish;

	public override void PlayTutorial()
	{
		DordaTo.Instance.missionsManager.ExecuteRewardsSequenceForMissionId(missionId, showMissionsPopupOnFinish);
	}

	public override bool IsPlayingTutorial()
	{
		return false;
	}
}
