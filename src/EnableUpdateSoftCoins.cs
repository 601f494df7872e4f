/*
 * Turns soft-coins counter updates back on for the current window's map view, or logs an error if
 * that window's view configurator is not a map view; the step finishes immediately.
 */
using ElmeNex.Core.Utils;
using ObnoNex.UI.Windows;
using UnityEngine;

public class EnableUpdateSoftCoins : AbstractTutorialItem
{
	public override void PlayTutorial()
	{
		MapMainViewConfigurator mapMainViewConfigurator = WindowManager.Instance.CurrentWindow.WindowViewConfigurator as MapMainViewConfigurator;
		if (mapMainViewConfigurator != null)
		{
			mapMainViewConfigurator.DisableUpdateForSoftCoinsCounter = false;
		}
		else
		{
			Debug.LogError("Logic not found.");
		}
	}

	public override bool IsPlayingTutorial()
	{
		return false;
	}
}
