/*
 * Tutorial step that stays playing until a chosen window exits, detected either as the exit starts
 * or when its exit animation ends, depending on closeEvent. The handler is chosen once in Awake.
 * It sets a flag that the coroutine started by PlayTutorial polls every frame before marking the
 * step finished.
 */
using UnityEngine;
using System.Collections;
using ElmeNex.Core.Utils;
using ObnoNex.UI.Windows;

public class WaitingForPopupClosedTutorialItem : AbstractTutorialItem
{
	public WindowId windowId;
	public CloseEvent closeEvent;

	/// <summary>
	/// Set by whichever exit handler fires, possibly before PlayTutorial runs; a close seen early
	/// still finishes the step on the first poll.
	/// </summary>
	private bool eventThrowed = false;
	private bool tutorialFinished = false;
	
	protected override void Awake ()
	{
		base.Awake();
		// closeEvent is read only here, so changing it after Awake has no effect; any value other
		// than ANIMATION_ENDED uses the plain exit event.
		if(closeEvent == CloseEvent.ANIMATION_ENDED)
		{
			RenneZoWindowLogic.OnExitAnimationEnded += HandleOnExitAnimationEnded;
		}
		else
		{
			RenneZoWindowLogic.OnExit += HandleOnExit;
		}	
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		// Both handlers are removed whichever was added, since removing a delegate that was never
		// subscribed does nothing.
		RenneZoWindowLogic.OnExitAnimationEnded -= HandleOnExitAnimationEnded;
		RenneZoWindowLogic.OnExit -= HandleOnExit;
	}
	
	public override void PlayTutorial()
	{
		this.StartCoroutine(LogicChain());
	}
	
	public override bool IsPlayingTutorial()
	{
		return !tutorialFinished;
	}
	
	private void HandleOnExitAnimationEnded(WindowId windowId)
	{
		if(windowId == this.windowId)
		{
			// The handler removes itself so only the first matching exit counts.
			RenneZoWindowLogic.OnExitAnimationEnded -= HandleOnExitAnimationEnded;
			eventThrowed = true;
		}
	}
	
	private void HandleOnExit(WindowId windowId)
	{
		if(windowId == this.windowId)
		{
			RenneZoWindowLogic.OnExit -= HandleOnExit;
			eventThrowed = true;
		}
	}
	
	
	/// <summary>
	/// Expands the coroutine.
	/// </summary>
	private IEnumerator LogicChain()
	{	
		// Wait until the event has not been thrown.		
		while(!eventThrowed)
		{
			yield return null;
		}

		tutorialFinished = true;
	}
}
