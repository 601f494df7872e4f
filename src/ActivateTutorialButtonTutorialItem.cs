using ElmeNex.Core.Utils;
using ObnoNex.UI.PopUps;

/// <summary>
/// Activates the tutorial button after it was disabled.
/// </summary>
public class ActivateTutorialButtonTutorialItem : AbstractTutorialItem
{
	public ActivateTutorialButtonTutorialItem () : base()
	{
	}

	public override void PlayTutorial()
	{
		// Returns quietly if the current popup does not have this configurator.
		UITutorialViewConfigurator tutorialSnailConfigurator = Singleton<WindowManager>.Instance.CurrentPopup.WindowViewConfigurator as UITutorialViewConfigurator;
		
		// Null check
		if(tutorialSnailConfigurator == null) return;

		tutorialSnailConfigurator.ActivateTutorialButton();
	}

	public override bool IsPlayingTutorial()
	{
		return false;
	}
}
