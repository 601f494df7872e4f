using ElmeNex.Core.Utils;

/// <summary>
/// Close the specified window tutorial item.
/// </summary>
public class ClosePopupTutorialItem : AbstractTutorialItem
{
	/// <summary>
	/// The Window Id of the window to close.
	/// </summary>
	public WindowId windowId;

	/// <summary>
	/// Waits till the popup is closed to continue the tutorial execution.
	/// </summary>
	public bool waitForClosedToContinue = true;

	/// <summary>
	/// Set at once when waitForClosedToContinue is false; otherwise it is set by the exit
	/// animation.
	/// </summary>
	private bool tutorialFinished;
	
	public override void PlayTutorial()
	{
		if(waitForClosedToContinue)
		{
			// Subscribed before ClosePopup, so an immediate close is still caught.
			Singleton<WindowManager>.Instance.OnWindowAnimationEnd += HandleWindowAnimationEnd;
		}
		else
		{
			tutorialFinished = true;
		}

		// Close the popup
		Singleton<WindowManager>.Instance.ClosePopup(windowId, NavigationActionPriority.ExecuteWhenReady);
	}
	
	public override bool IsPlayingTutorial()
	{
		return !tutorialFinished;
	}
	
	/// <summary>
	/// Any other window or an entry animation leaves the item playing.
	/// </summary>
	protected void HandleWindowAnimationEnd (Window window, GUIAnimationContext guiAnimationContext)
	{
		if (window.WindowId == windowId && guiAnimationContext == GUIAnimationContext.Exit)
		{
			Singleton<WindowManager>.Instance.OnWindowAnimationEnd -= HandleWindowAnimationEnd;

			tutorialFinished = true;
		}
	}
}
