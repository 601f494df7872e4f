using System.Collections;
using ElmeNex.Core.Utils;
using ObnoNex.AppManager;
using ObnoNex.Game.Match3Engine.GameFlow;
using ObnoNex.PowerUps.Abstract;
using UnityEngine;

/// <summary>
/// One shot SetPowerUpAmount tutorial item. Cannot be preserved.
/// </summary>
public class SetPowerUpAmountTutorialItem : AbstractTutorialItem
{
	// Properties //

	/// <summary>
	/// The power up name.
	/// </summary>
	public string powerUpName;

	/// <summary>
	/// Amount of power ups to add or set.
	/// </summary>
	public int amount = 1;

	/// <summary>
	/// Indicates if the amount should be added to total or setted
	/// </summary>
	public bool incremental = true;


	/// <summary>
	/// Indicated if the tutorial item has been already played
	/// </summary>
	bool updatedPowerUp;

	/// <summary>
	/// The item stays playing until UpdatePowerUp has saved and the UI has refreshed.
	/// </summary>
	public SetPowerUpAmountTutorialItem() : base()
	{
	}

	public override void PlayTutorial()
	{
		StartCoroutine(UpdatePowerUp());
	}

	public override bool IsPlayingTutorial()
	{
		return !updatedPowerUp;
	}

	/// <summary>
	/// Ends early on an empty name or an amount below 1; the item is then marked as finished
	/// without changing any stock.
	/// </summary>
	IEnumerator UpdatePowerUp()
	{
		// Check not valid values
		if (string.IsNullOrEmpty(powerUpName) || amount < 1) { updatedPowerUp = true; yield break; }

		// Wait for SW Manager to start
		while(!Singleton<DordaTo>.IsInstanceValid || !DordaTo.isReady)
		{
			yield return null;
		}

		// Create the PowerUp if it is needed
		if (!Singleton<DordaTo>.Instance.itemController.ExistsPowerUp( powerUpName ))
		{
			// Creates the power-up before changing its amount, since both calls take it by name.
			Singleton<DordaTo>.Instance.itemController.AddPowerUp( powerUpName );
		}

		// Set the power up amount
		if(incremental)
		{
			Singleton<DordaTo>.Instance.itemController.IncrementPowerUp( powerUpName, amount);
		}
		else
		{
			// Non-incremental mode overwrites the stock; for example, a stock of 3 set with amount
			// 2 becomes 2.
			Singleton<DordaTo>.Instance.itemController.SetPowerUp( powerUpName, amount);
		}

		// Save changes
		Singleton<DordaTo>.Instance.SaveGame(false, null);

		// Wait for the game UI to be ready
		while(!Singleton<SWGame>.IsInstanceValid)
		{
			yield return null;
		}

		// The UI may exist before it is ready, so both conditions are checked every frame.
		while(Singleton<SWGame>.Instance.UI == null || !Singleton<SWGame>.Instance.UI.isReady)
		{
			yield return null;
		}

		// Refreshes the buttons to show the new stock; done only after saving.
		Singleton<SWGame>.Instance.UI.CheckPowerUpStatus();

		updatedPowerUp = true;
	}
}
