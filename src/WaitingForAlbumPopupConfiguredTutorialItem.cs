/*
 * Waits for the album popup to finish configuring, then lets timeAfterConfigure seconds pass
 * before ending the step. PlayTutorial attaches two listeners. The window-shown handler caches the
 * popup's configurator and logic components and, when lockBackInTransition is set, disables the
 * back button and card interaction. The configured handler sets the flag that the coroutine polls
 * each frame; after the wait, the coroutine restores the back button and card interaction.
 */
using System.Collections;
using ObnoNex.UI.Album;
using UnityEngine;
using UnityEngine.UI;

public class WaitingForAlbumPopupConfiguredTutorialItem : AbstractTutorialItem
{
	public float timeAfterConfigure;

	public bool lockBackInTransition;

	private bool albumConfigured;

	private bool tutorialFinished;

	private AlbumPopupWindowConfigurator albumPopupWindowConfigurator;

	private AlbumPopupWindowLogic albumPopupWindowLogic;

	protected override void Awake()
	{
		base.Awake();
	}

	private void OnWindowShown(Window window)
	{
		if (window.WindowId == WindowId.AlbumPopup)
		{
			if (ElmeNex.Core.Utils.Singleton<WindowManager>.IsInstanceValid)
			{
				ElmeNex.Core.Utils.Singleton<WindowManager>.Instance.OnWindowShown -= OnWindowShown;
			}
			// Both components are taken from the active album popup; the coroutine's unlock later
			// relies on these cached references.
			albumPopupWindowConfigurator = ElmeNex.Core.Utils.Singleton<WindowManager>.Instance.GetActiveWindow(WindowId.AlbumPopup).GetWindowComponent<AlbumPopupWindowConfigurator>();
			albumPopupWindowLogic = WindowManager.Instance.GetActiveWindow(WindowId.AlbumPopup).GetWindowComponent<AlbumPopupWindowLogic>();
			if (lockBackInTransition && albumPopupWindowConfigurator != null)
			{
				albumPopupWindowConfigurator.backButton.interactable = false;
				albumPopupWindowLogic.DisableCardInteraction = true;
			}
		}
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		AlbumPopupWindowConfigurator.OnConfigured -= HandleOnConfigured;
		if (ElmeNex.Core.Utils.Singleton<WindowManager>.IsInstanceValid)
		{
			ElmeNex.Core.Utils.Singleton<WindowManager>.Instance.OnWindowShown -= OnWindowShown;
		}
		StopAllCoroutines();
	}

	public override void PlayTutorial()
	{
		// The listeners are attached here rather than in Awake, so only a popup that is shown and
		// configured after this step starts counts.
		ElmeNex.Core.Utils.Singleton<WindowManager>.Instance.OnWindowShown += OnWindowShown;
		AlbumPopupWindowConfigurator.OnConfigured += HandleOnConfigured;
		StartCoroutine(LogicChain());
	}

	public override bool IsPlayingTutorial()
	{
		return !tutorialFinished;
	}

	private void HandleOnConfigured()
	{
		AlbumPopupWindowConfigurator.OnConfigured -= HandleOnConfigured;
		albumConfigured = true;
	}

	private IEnumerator LogicChain()
	{
		while (!albumConfigured)
		{
			yield return null;
		}
		// A scaled-time delay, counted from the frame in which the configured flag is first seen.
		yield return new WaitForSeconds(timeAfterConfigure);
		// The back button and card interaction are restored.
		if (lockBackInTransition && albumPopupWindowConfigurator != null)
		{
			albumPopupWindowConfigurator.backButton.interactable = true;
			albumPopupWindowLogic.DisableCardInteraction = false;
		}
		tutorialFinished = true;
		yield return null;
	}
}
