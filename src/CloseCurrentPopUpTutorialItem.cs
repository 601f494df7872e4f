/*
 * Closes whichever popup is current when played and keeps the tutorial waiting until that popup's
 * exit animation ends. PlayTutorial records the popup's id and subscribes to the window manager's
 * animation-end event before going back. The handler waits for that id's Exit animation, then
 * unsubscribes and ends playing. OnDestroy unsubscribes again in case the exit never came.
 */
using ElmeNex.Core.Utils;
 
/// <summary>
/// Close the current popup.
/// </summary>
public class CloseCurrentPopUpTutorialItem : AbstractTutorialItem
{
	private WindowId currentWindowID;

	private bool tutorialFinished;

	protected override void OnDestroy()
	{
		base.OnDestroy();

		if(Singleton<WindowManager>.IsInstanceValid)
		{
			Singleton<WindowManager>.Instance.OnWindowAnimationEnd -= HandleWindowAnimationEnd;
		}
	}
	
	public override void PlayTutorial()
	{
		currentWindowID = Singleton<WindowManager>.Instance.CurrentPopup.WindowId;

		Singleton<WindowManager>.Instance.OnWindowAnimationEnd += HandleWindowAnimationEnd;

		Singleton<WindowManager>.Instance.Back(false, NavigationActionPriority.ExecuteIfReady);
	}
	
	public override bool IsPlayingTutorial()
	{
		return !tutorialFinished;
	}
	
	private void HandleWindowAnimationEnd (Window window, GUIAnimationContext animation)
	{
		// Animations of any other window, or any animation that is not Exit, leave the item
		// playing.
		if (window.WindowId == currentWindowID && animation == GUIAnimationContext.Exit)
		{
			if (Singleton<WindowManager>.IsInstanceValid)
			{
				Singleton<WindowManager>.Instance.OnWindowAnimationEnd -= HandleWindowAnimationEnd;
			}

			tutorialFinished = true;
		}
	}
}
