using ElmeNex.Core.Utils;
using ObnoNex.AppManager;
using ObnoNex.Game.Match3Engine.GameFlow;
using ObnoNex.PowerUps.Abstract;

/// <summary>
/// Locks a power up indicated by index.
/// </summary>
public class LockPowerUpTutorialItem : AbstractTutorialItem
{
	// Properties //

	/// <summary>
	/// The power up to lock.
	/// </summary>
	public int powerUp;

	/// <summary>
	/// The power up index to lock.
	/// </summary>
	private int powerUpIndex;

	/// <summary>
	/// Indicates if the tutorial will lock all the power ups or only the indicated one.
	/// </summary>
	public bool deactivateAllPowerUps = true;

	/// <summary>
	/// powerUp is one-based in configuration; for example, powerUp 1 becomes index 0.
	/// </summary>
	protected override void Awake()
	{
		base.Awake();

		// Adjust the power up index
		powerUpIndex = powerUp - 1;
	}

	public override void PlayTutorial()
	{
		if(deactivateAllPowerUps)
		{
			Singleton<TutorialGameUIController>.Instance.DeactivateAllPowerUps(true);
		}
		else
		{
			// Uses the zero-based index computed in Awake.
			Singleton<TutorialGameUIController>.Instance.DeactivatePowerUp(powerUpIndex, true);
		}
	}

	public override bool IsPlayingTutorial()
	{
		return false;
	}
}
