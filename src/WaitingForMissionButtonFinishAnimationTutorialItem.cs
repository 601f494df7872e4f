/// <summary>
/// Marks the step finished on the first mission button entry animation that completes after
/// PlayTutorial, whatever its mission id, and detaches right away. OnDestroy removes the listener
/// if it never fired.
/// </summary>
public class WaitingForMissionButtonFinishAnimationTutorialItem : AbstractTutorialItem
{
	private bool tutorialFinished;

	protected override void OnDestroy()
	{
		base.OnDestroy();
		MissionButtonController.OnEntryAnimationFinished -= HandleOnEntryAnimationFinished;
	}

	public override void PlayTutorial()
	{
		MissionButtonController.OnEntryAnimationFinished += HandleOnEntryAnimationFinished;
	}

	public override bool IsPlayingTutorial()
	{
		return !tutorialFinished;
	}

	private void HandleOnEntryAnimationFinished(string missionId)
	{
		MissionButtonController.OnEntryAnimationFinished -= HandleOnEntryAnimationFinished;
		tutorialFinished = true;
	}
}
