/*
 * Turns off soft-coins counter updates on the current window's map view, or logs an error if that
 * window's view configurator is not a map view; the step finishes immediately.
 */
using ElmeNex.Core.Utils;
using ObnoNex.UI.Windows;
using UnityEngine;

public class DisableUpdateSoftCoins : AbstractTutorialItem
{
	public override void PlayTutorial()
	{
		MapMainViewConfigurator mapMainViewConfigurator = WindowManager.Instance.CurrentWindow.WindowViewConfigurator as MapMainViewConfigurator;
		if (mapMainViewConfigurator != null)
		{
			mapMainViewConfigurator.DisableUpdateForSoftCoinsCounter = true;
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
