/*
 * Hand tutorial that points at the level's goal frame, but starts its popup only after the game UI
 * panel has been shown. PlayTutorial starts a coroutine that polls a flag set by the panel-shown
 * event. It then runs the base hand tutorial, which asks GetTargetViewportPosition where to place
 * the hand.
 */
using UnityEngine;
using System.Collections;
using ElmeNex.Core.Utils;
using ObnoNex.Game.Match3Engine.GameFlow;
using ObnoNex.UI;

public class UIGoalTutorialItem : UIHandTutorialItem
{
	public Vector2 handOffset = Vector2.zero;

	private bool showingGameUIPanel = false;

	protected override void Awake ()
	{
		base.Awake();
		// Subscribed in Awake rather than on play, so a panel shown before this step plays still
		// sets the flag.
		GameUiController.OnGameUIPanelShowed += HandleOnGameUIPanelShowed;
	}

	protected override void OnDestroy ()
	{
		base.OnDestroy();
		GameUiController.OnGameUIPanelShowed -= HandleOnGameUIPanelShowed;
	}
	
	public override void PlayTutorial()
	{
		this.StartCoroutine(LogicChain());
	}

	protected override Vector3 GetTargetViewportPosition ()
	{
		Vector3 goalFramePosition = Vector3.zero;
		Camera uiCamera = SWGame.Instance.UI.uiCamera;

		// Get the goal frame.
		GameObject goalFrameGameObject = SWGame.Instance.UI.GetAppliedGoalFrameParent();
		if(goalFrameGameObject == null)
		{
			// Without a goal frame the hand goes to viewport (0,0), the bottom-left corner.
			return goalFramePosition;
		}

		Vector3 objectivePosition = GetObjectivePosition(goalFrameGameObject);
		// The offset is added in world units before projection, so an offset of (0, -0.5) puts the
		// hand half a unit below the goal frame.
		Vector3 hanPosition = new Vector3(objectivePosition.x + handOffset.x, objectivePosition.y + handOffset.y, objectivePosition.z);

		return uiCamera.WorldToViewportPoint(hanPosition);
	}

	private IEnumerator LogicChain()
	{		
		while(!showingGameUIPanel)
		{
			yield return null;
		}

		base.PlayTutorial();
	}

	private void HandleOnGameUIPanelShowed()
	{
		showingGameUIPanel = true;
	}

	private Vector3 GetObjectivePosition(GameObject goalFrameGameObject)
	{
		Vector3 objectivePosition = Vector3.zero;
		if(goalFrameGameObject == null)
		{
			return objectivePosition;
		}

		// Searches the children, so the first GoalFrame under the applied goal frame parent is
		// used.
		GoalFrame goalFrame = goalFrameGameObject.GetComponentInChildren<GoalFrame>();
		if(goalFrame == null)
		{
			return objectivePosition;
		}

		return goalFrame.transform.position;
	}
}
