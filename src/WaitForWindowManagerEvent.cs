/*
 * Finishes the step when any listed window is shown or hidden, depending on which of the two flags
 * are set. Handlers are attached in Awake according to those flags, and each one detaches after
 * its first matching window.
 */
using System.Collections.Generic;
using ElmeNex.Core.Utils;

public class WaitForWindowManagerEvent : AbstractTutorialItem
{
	public bool windowShown;

	public List<WindowId> windowIdWaitToShown;

	public bool windowHidden;

	public List<WindowId> windowIdWaitToHidden;

	private bool tutorialFinished;

	private bool tutorialPlayed;

	protected override void Awake()
	{
		base.Awake();
		// The flags are read only here, so changing them after Awake has no effect on which events
		// are watched.
		if (windowShown)
		{
			WindowManager.Instance.OnWindowShown += OnWindowShown;
		}
		if (windowHidden)
		{
			WindowManager.Instance.OnWindowHidden += OnWindowHidden;
		}
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		if (Singleton<WindowManager>.IsInstanceValid)
		{
			WindowManager.Instance.OnWindowShown -= OnWindowShown;
			WindowManager.Instance.OnWindowHidden -= OnWindowHidden;
		}
	}

	public override void PlayTutorial()
	{
		// Resets only on a replay, so events handled before the first play still finish the step.
		if (tutorialPlayed)
		{
			tutorialFinished = false;
		}
		tutorialPlayed = true;
	}

	public override bool IsPlayingTutorial()
	{
		return !tutorialFinished;
	}

	private void OnWindowShown(Window window)
	{
		// The list must be assigned when windowShown is set, since Contains runs on it for every
		// shown window. With both flags set, either a show match or a hide match alone ends the
		// step.
		if (windowIdWaitToShown.Contains(window.WindowId))
		{
			if (Singleton<WindowManager>.IsInstanceValid)
			{
				WindowManager.Instance.OnWindowShown -= OnWindowShown;
			}
			tutorialFinished = true;
		}
	}

	private void OnWindowHidden(Window window)
	{
		if (windowIdWaitToHidden.Contains(window.WindowId))
		{
			if (Singleton<WindowManager>.IsInstanceValid)
			{
				WindowManager.Instance.OnWindowHidden -= OnWindowHidden;
			}
			tutorialFinished = true;
		}
	}
}
