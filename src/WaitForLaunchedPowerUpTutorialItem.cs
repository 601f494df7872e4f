using ObnoNex.PowerUps.Abstract;

/// <summary>
/// Wait for the power up to be played.
/// </summary>
public class WaitForLaunchedPowerUpTutorialItem : AbstractTutorialItem
{
	// Properties

	/// <summary>
	/// The target power up key.
	/// Null or empty if it's any.
	/// </summary>
	public string powerUpKey;

	/// <summary>
	/// Becomes true when a matching power-up is launched.
	/// </summary>
	private bool tutorialFinished;
	
	// Methods

	protected override void OnDestroy()
	{		
		base.OnDestroy();

		// Unsubscribe from events
		AbstractPowerUp.OnLaunchedPowerUp -= HandleOnLaunchedPowerUp;
	}
	
	public override void PlayTutorial()
	{
		// Subscribe to the launched power up event
		AbstractPowerUp.OnLaunchedPowerUp += HandleOnLaunchedPowerUp;
	}
	
	public override bool IsPlayingTutorial()
	{
		// If the power up has been launched, this tutorial item is no longer playing
		return !tutorialFinished;
	}
	
	private void HandleOnLaunchedPowerUp(AbstractPowerUp obj)
	{
		// An empty key accepts any power-up; otherwise the keys must match exactly.
		if(string.IsNullOrEmpty(powerUpKey) || obj.powerUpKey == powerUpKey)
		{		
			// Unsubscribe from events
			AbstractPowerUp.OnLaunchedPowerUp -= HandleOnLaunchedPowerUp;
			
			// Check the tutorial is ready to continue
			tutorialFinished = true;
		}
	}
}
