/*
 * Tutorial step that stays playing until a chosen window opens, detected either at the end of its
 * entry animation or at its enter event, depending on openEvent. While it waits, the map is
 * locked. The handler that sees the window unlocks the map and sets the flag that the coroutine
 * started by PlayTutorial polls before finishing.
 */
using UnityEngine;
using System.Collections;
using ElmeNex.Core.Utils;
using ObnoNex.UI.Windows;

public class WaitingForPopupShown : AbstractTutorialItem
{
	public WindowId windowId;
	public OpenEvent openEvent;

	/// <summary>
	/// Can become true before PlayTutorial; in that case no map lock is taken and the coroutine
	/// finishes on its first poll.
	/// </summary>
	private bool eventThrowed = false;
	private bool tutorialFinished = false;
	
	protected override void Awake ()
	{
		base.Awake();
		// openEvent is read only here; any other value uses the enter event, and this branch needs
		// the window manager to exist at Awake.
		if(openEvent == OpenEvent.WhenAnimationOpenEnds)
		{
			WindowManager.Instance.OnWindowAnimationEnd += HandleWindowAnimationEnd;
		}
		else
		{
			RenneZoWindowLogic.OnEnter += HandleOnEnter;
		}	
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		// The window manager is touched only while its instance is still valid; the static enter
		// event is removed every time.
		if(WindowManager.IsInstanceValid)
		{
			WindowManager.Instance.OnWindowAnimationEnd -= HandleWindowAnimationEnd;
		}
		RenneZoWindowLogic.OnEnter -= HandleOnEnter;
	}

	public override void PlayTutorial()
	{
		// Unless the window has already opened, the map stays locked from here until one of the
		// handlers below sees the window open.
		if(!eventThrowed)
		{
			TutorialMapController.Instance.LockMap();
		}
		this.StartCoroutine(LogicChain());
	}
	
	public override bool IsPlayingTutorial()
	{
		return !tutorialFinished;
	}
	
	
	private void HandleWindowAnimationEnd(Window window, GUIAnimationContext animation)
	{
		// Only the entry animation of the matching window counts, so exit animations of the same
		// window are ignored.
		if(window.WindowId == windowId && animation == GUIAnimationContext.Entry)
		{
			if(WindowManager.IsInstanceValid)
			{
				WindowManager.Instance.OnWindowAnimationEnd -= HandleWindowAnimationEnd;
			}
			// The handler removes itself before unlocking, so the map is unlocked once per step.
			TutorialMapController.Instance.UnlockMap(true);
			eventThrowed = true;
		}
	}
	
	private void HandleOnEnter(WindowId windowId)
	{
		if(windowId == this.windowId)
		{
			RenneZoWindowLogic.OnEnter -= HandleOnEnter;
			// Releases the lock taken in PlayTutorial as soon as the matching window enters.
			TutorialMapController.Instance.UnlockMap(true);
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
