using ElmeNex.Core.Utils;
using ObnoNex.UI.Windows;

/// <summary>
/// Activates the album button after it was disabled.
/// </summary>
public class ActivateAlbumButtonTutorialItem : AbstractTutorialItem
{
	public ActivateAlbumButtonTutorialItem () : base()
	{
	}

	/// <summary>
	/// The cast result is used without a null check, so this must only play while the map window is
	/// current.
	/// </summary>
	public override void PlayTutorial()
	{
		(Singleton<WindowManager>.Instance.CurrentWindow.WindowViewConfigurator as MapMainViewConfigurator).EnableAlbum();
	}

	public override bool IsPlayingTutorial()
	{
		return false;
	}
}
