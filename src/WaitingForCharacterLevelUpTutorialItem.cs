/*
 * Ends the step when the missions manager finishes a reward-collection process for the configured
 * character name, then detaches. Events for other names are ignored, and listening starts only in
 * PlayTutorial.
 */
using Core.Json;
using ObnoNex.Missions;

public class WaitingForCharacterLevelUpTutorialItem : AbstractTutorialItem
{
	public string characterName;

	private bool tutorialFinished;

	protected override void OnDestroy()
	{
		base.OnDestroy();
		MissionsManager.OnFinishCollectRewardProcess -= HandleOnCharacterLevelUp;
	}

	public override void PlayTutorial()
	{
		MissionsManager.OnFinishCollectRewardProcess += HandleOnCharacterLevelUp;
	}

	public override bool IsPlayingTutorial()
	{
		return !tutorialFinished;
	}

	private void HandleOnCharacterLevelUp(string characterName)
	{
		if (this.characterName == characterName)
		{
			MissionsManager.OnFinishCollectRewardProcess -= HandleOnCharacterLevelUp;
			tutorialFinished = true;
		}
	}
}
