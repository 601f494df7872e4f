using ElmeNex.Core.Utils;
using ObnoNex.Game.Match3Engine.GameFlow;

/// <summary>
/// Finish tutorial item. Activates all power ups.
/// </summary>
public class FinishTutorialItem : AbstractTutorialItem
{
	/// <summary>
	/// Finishes immediately: IsPlayingTutorial always returns false.
	/// </summary>
	public override void PlayTutorial()
	{
		// Activate tutorial all power ups
		Singleton<TutorialGameUIController>.Instance.ActivateAllPowerUps();

		return;
	}

	public override bool IsPlayingTutorial ()
	{
		return false;
	}
}
