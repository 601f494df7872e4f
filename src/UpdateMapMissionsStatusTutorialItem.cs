/*
 * Refreshes map mission data, optionally advances the missions process, then redraws the current
 * map view's UI. The data is updated before the redraw so that the UI shows the new state, and the
 * step completes immediately.
 */
using ElmeNex.Core.Utils;
using ObnoNex.AppManager;
using ObnoNex.UI.Windows;

public class UpdateMapMissionsStatusTutorialItem : AbstractTutorialItem
{
	public bool updateMissionsProcess;

	public override void PlayTutorial()
	{
		DordaTo.Instance.missionsManager.UpdateMapMissionsData();
		if (updateMissionsProcess)
		{
			DordaTo.Instance.missionsManager.UpdateMapMissionsProcess();
		}
		(WindowManager.Instance.CurrentWindow.WindowViewConfigurator as MapMainViewConfigurator).UpdateUI();
	}

	public override bool IsPlayingTutorial()
	{
		return false;
	}
}
