/*
 * Hand tutorial that points at one item of the missions popup, chosen by missionItemIndex, and
 * ends when a mission button is pushed. The missions popup reports its configured item objects
 * through an event subscribed in Awake, and GetTargetViewportPosition reads that list. Playing it
 * starts the base popup and subscribes to the window-shown and button-pushed events.
 */
using UnityEngine;
using System.Collections.Generic;
using ElmeNex.Core.Utils;
using ObnoNex.AppManager;
using ObnoNex.UI;
using ObnoNex.UI.PopUps;

public class UIMissionItemTutorialItem : UIHandTutorialItem
{
	[Header("Mission config")]
	public int missionItemIndex = -1;
	public Vector2 handOffsetPosition = Vector2.zero;

	private List<GameObject> missionItems = null;

	protected override void Awake ()
	{
		base.Awake();
		// Subscribed in Awake so the item list is captured even if the missions popup is set up
		// before this step plays.
		MissionsPopupConfigurator.OnConfiguredMissionItems += HandleOnConfiguredMissionItems;
	}
	
	protected override void OnDestroy ()
	{
		base.OnDestroy();
		MissionsPopupConfigurator.OnConfiguredMissionItems -= HandleOnConfiguredMissionItems;
		MissionButtonController.OnButtonPushed -= HandleOnButtonPushed;
	}
	
	public override void PlayTutorial()
	{
		base.PlayTutorial();
		WindowManager.Instance.OnWindowShown += HandleOnWindowShown;
		MissionButtonController.OnButtonPushed += HandleOnButtonPushed;
	}

	protected override Vector3 GetTargetViewportPosition ()
	{
		// Check the item indes.
		if(this.missionItems == null || missionItemIndex < 0 || missionItemIndex >= missionItems.Count)
		{
			// An unset index (-1 by default), an out-of-range index or a list not yet received all
			// put the hand at viewport (0,0).
			return Vector3.zero;
		}
		
		Camera uiCamera = WindowManager.Instance.Canvas.worldCamera;
		
		GameObject missionItem = missionItems[missionItemIndex];
		if(missionItem == null)
		{
			return Vector3.zero;
		}
		
		Vector3 universalPosition = uiCamera.WorldToViewportPoint(missionItem.transform.position);
		// Here the offset is added after projection, so it is in viewport units: 0.1 on x moves
		// the hand a tenth of the camera's viewport width.
		Vector3 hanPosition = new Vector3(universalPosition.x + handOffsetPosition.x, universalPosition.y  + handOffsetPosition.y, this.transform.position.z);		
		
		return hanPosition;
	}

	private void HandleOnWindowShown(Window window)
	{
		if(window.WindowId == tutorialPopUpId)
		{
			if(WindowManager.IsInstanceValid)
			{
				WindowManager.Instance.OnWindowShown -= HandleOnWindowShown;
			}
			
			// Reached only for the tutorial popup's own window, which frees map input while the
			// camera stays locked.
			TutorialMapController.Instance.UnlockInputMap();
			TutorialMapController.Instance.LockCamera(true);
		}
	}

	private void HandleOnConfiguredMissionItems(List<GameObject> missionItems)
	{
		this.missionItems = missionItems;
	}

	/// <summary>
	/// The mission id is ignored, so pushing any mission button ends the step.
	/// </summary>
	private void HandleOnButtonPushed(string missionId = null)
	{
		MissionButtonController.OnButtonPushed -= HandleOnButtonPushed;
		StopPopup();
	}
}
