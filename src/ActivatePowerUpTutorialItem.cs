/*
 * Tutorial step that, when played, tells the tutorial game UI to activate either every power-up or
 * a single one picked by a one-based inspector number, then reports itself finished at once.
 */
using UnityEngine;
using ElmeNex.Core.Utils;

public class ActivatePowerUpTutorialItem : AbstractTutorialItem
{
	public int powerUp = 0;
	public bool force = false;
    public bool activateAllPowerUps = false;
	public bool animate = true;
	
	private int powerUpIndex = 0;

	protected override void Awake ()
	{
		base.Awake();
		// Converts the one-based inspector value to a zero-based index, so powerUp 1 becomes index
		// 0 and the default 0 becomes -1.
		powerUpIndex = powerUp - 1;
	}

	public override void PlayTutorial()
	{
	    if (activateAllPowerUps) {
	        TutorialGameUIController.Instance.ActivateAllPowerUps(true);
	    }
	    else
	    {
	        TutorialGameUIController.Instance.ActivatePowerUp(powerUpIndex, animate, force);
	    }
	}
	
	public override bool IsPlayingTutorial()
	{
		return false;
	}
}
