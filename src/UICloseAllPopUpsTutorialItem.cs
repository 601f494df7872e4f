/*
 * Tutorial step that tells the tutorial panel currently shown as the popup to continue, then
 * reports itself finished.
 */
using UnityEngine;
using ElmeNex.Core.Utils;
using ObnoNex.UI.Windows;

public class UICloseAllPopUpsTutorialItem : AbstractTutorialItem
{
	public override void PlayTutorial()
	{
		TutorialPanelWindowLogic panel = WindowManager.Instance.CurrentPopup.WindowLogic as TutorialPanelWindowLogic;
		panel.Continue();
	}
	
	public override bool IsPlayingTutorial()
	{
		return false;
	}
}
