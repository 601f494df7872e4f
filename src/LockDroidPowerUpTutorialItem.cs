using ElmeNex.Core.Utils;

/// <summary>
/// Plays the link and destroy tutorial helper effect.
/// </summary>
public class LockDroidPowerUpTutorialItem : AbstractTutorialItem
{
	public LockDroidPowerUpTutorialItem() : base()
	{

	}

	/// <summary>
	/// Always passes a count of 1 to the helper, unlike the droid use item, which passes its tile
	/// count.
	/// </summary>
	public override void PlayTutorial()
	{
		// Play the effect
		Singleton<TutorialBoardController>.Instance.ActivateLinkAndDestroyTutorialHelper(1);
	}

	public override bool IsPlayingTutorial()
	{
		return false;
	}
}
