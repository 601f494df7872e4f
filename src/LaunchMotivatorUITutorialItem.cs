/*
 * Shows a localized motivator banner on the map view. The step keeps running until the map view
 * reports that the motivator tagged "MotivatorTutorial" has ended. If no window manager instance
 * exists, nothing is shown and the step keeps reporting as playing.
 */
using ElmeNex.Core.Utils;
using ObnoNex;
using ObnoNex.AppManager;
using ObnoNex.UI.Windows;

public class LaunchMotivatorUITutorialItem : AbstractTutorialItem
{
	private const string MOTIVATOR_KEY = "MotivatorTutorial";

	public string key_text = "new_mission";

	private bool isMotivatorEnded;

	protected override void OnDestroy()
	{
		base.OnDestroy();
		MapMainViewConfigurator.OnMotivatorEnded -= DroidBayWindow_OnMotivatorEnded;
	}

	private void DroidBayWindow_OnMotivatorEnded(string obj)
	{
		// Other motivators raise this same event, so only the tutorial's tag ends the step.
		if (obj == "MotivatorTutorial")
		{
			MapMainViewConfigurator.OnMotivatorEnded -= DroidBayWindow_OnMotivatorEnded;
			isMotivatorEnded = true;
		}
	}

	public override void PlayTutorial()
	{
		if (Singleton<WindowManager>.IsInstanceValid)
		{
			MapMainViewConfigurator.OnMotivatorEnded += DroidBayWindow_OnMotivatorEnded;
			string text = Singleton<DordaTo>.Instance.localization.Get(key_text);
			// Cleared before showing, so a replay waits for the new motivator instead of reusing
			// an earlier end.
			isMotivatorEnded = false;
			(WindowManager.Instance.CurrentWindow.WindowViewConfigurator as MapMainViewConfigurator).ShowMotivator(text, MapMainViewConfigurator.WindowMotivatorsEnum.LeftToRight, "MotivatorTutorial");
		}
	}

	public override bool IsPlayingTutorial()
	{
		return !isMotivatorEnded;
	}
}
