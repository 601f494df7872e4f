/*
 * Map hand tutorial that points at the missions button and waits for the player to open the
 * missions panel. Playing it shows the character popup and subscribes to two events. When the
 * tutorial popup window is shown, map input is unlocked and the camera locked. When the missions
 * panel opens, the popup is stopped. Each handler removes itself after it fires, and OnDestroy
 * removes both in case they never fired.
 */
using UnityEngine;
using ElmeNex.Core.Utils;
using ObnoNex.AppManager;
using ObnoNex.UI;
using ObnoNex.UI.PopUps;
using ObnoNex.UI.Windows;

public class UIMissionButtonPushTutorialItem : UIHandTutorialItem
{
	public string characterBundle = string.Empty;
	public string characterPrefabName = string.Empty;

	public Vector2 handOffsetPosition = Vector2.zero;

	protected override void Awake ()
	{
		base.Awake();
	}

	protected override void OnDestroy ()
	{
		base.OnDestroy();
		if(WindowManager.IsInstanceValid)
		{
			WindowManager.Instance.OnWindowShown -= HandleOnWindowShown;
		}
		MapMainWindowLogic.OnOpenMissionsPanel -= HandleOnOpenMissionsPanel;
	}

	public override void PlayTutorial()
	{
		base.PlayTutorial();
		// These subscriptions are made on play, not in Awake, so windows shown or panels opened
		// before this step plays are ignored.
		WindowManager.Instance.OnWindowShown += HandleOnWindowShown;
		MapMainWindowLogic.OnOpenMissionsPanel += HandleOnOpenMissionsPanel;
	}

	protected override Vector3 GetTargetViewportPosition ()
	{
		// Reads the missions button from the current window's configurator, which must be a
		// MapMainViewConfigurator.
		Camera uiCamera = WindowManager.Instance.Canvas.worldCamera;

		MapMainViewConfigurator viewConfigurator = WindowManager.Instance.CurrentWindow.WindowViewConfigurator as MapMainViewConfigurator;	
		GameObject button = viewConfigurator.missionsButton;
		if(button == null)
		{
			return Vector3.zero;
		}

		Vector3 buttonPosition = button.transform.position;
		// The hand takes the button's x and y plus the offset, but uses this object's own z,
		// before projection.
		Vector3 hanPosition = new Vector3(buttonPosition.x + handOffsetPosition.x, buttonPosition.y  + handOffsetPosition.y, this.transform.position.z);

		Vector3 viewportPosition = uiCamera.WorldToViewportPoint(hanPosition);
		return viewportPosition;
	}


	protected override UITutorialViewConfiguration GeneratePopupInfo ()
	{
		UITutorialViewConfiguration popUpInfo = base.GeneratePopupInfo();
		// Only the character bundle and prefab name are set here; the dialog lines stay at their
		// default.
		CharacterTutorialViewConfiguration genericPopUpInfo = new CharacterTutorialViewConfiguration(popUpInfo);
		genericPopUpInfo.characterBundle = this.characterBundle;
		genericPopUpInfo.characterPrefabName = this.characterPrefabName;
		return genericPopUpInfo;
	}

	private void HandleOnWindowShown(Window window)
	{
		// Only the tutorial popup's own window triggers the unlock; other windows leave the
		// subscription in place.
		if(window.WindowId == tutorialPopUpId)
		{
			if(WindowManager.IsInstanceValid)
			{
				WindowManager.Instance.OnWindowShown -= HandleOnWindowShown;
			}

			TutorialMapController.Instance.UnlockInputMap();
			TutorialMapController.Instance.LockCamera(true);
		}
	}

	private void HandleOnOpenMissionsPanel()
	{
		MapMainWindowLogic.OnOpenMissionsPanel -= HandleOnOpenMissionsPanel;
		// Opening the missions panel stops the popup; the handler removes itself first so this
		// runs only once.
		StopPopup();
	}
}
