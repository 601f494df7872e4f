/*
 * Moves the tutorial map camera to a chosen node once the level buttons exist, and finishes when
 * the camera movement ends. Awake listens for the path drawer's ready event. The coroutine started
 * by PlayTutorial polls that flag once per frame, then locks the map and starts the move. The
 * movement-ended handler unlocks the map and marks the step done.
 */
using System.Collections;
using ElmeNex.Core.Utils;
using ObnoNex.Maps;
using UnityEngine;

public class GoToNodeMapTutorialItem : AbstractTutorialItem
{
	public int nodeNum;

	public float time;

	private int nodeLevelIndex;

	private bool pathDrawerReady;

	private bool tutorialFinished;

	protected override void Awake()
	{
		base.Awake();
		// nodeNum counts from one while GoToNode takes a zero-based index, so node 3 becomes index
		// 2.
		nodeLevelIndex = nodeNum - 1;
		// Subscribed in Awake rather than PlayTutorial, so a ready event raised before the step
		// plays is still recorded.
		AbstractPathDrawer.OnLevelButtonsReady += HandleOnLevelButtonsReady;
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		if (Singleton<TutorialMapController>.IsInstanceValid)
		{
			Singleton<TutorialMapController>.Instance.OnCameraMovementEnded -= HandleOnAutoMovingEnded;
		}
		AbstractPathDrawer.OnLevelButtonsReady -= HandleOnLevelButtonsReady;
	}

	public override void PlayTutorial()
	{
		StartCoroutine(LogicChain());
	}

	public override bool IsPlayingTutorial()
	{
		return !tutorialFinished;
	}

	private IEnumerator LogicChain()
	{
		while (!pathDrawerReady)
		{
			yield return null;
		}
		Singleton<TutorialMapController>.Instance.LockMap();
		Singleton<MapController>.Instance.lockAutoMove = true;
		Singleton<TutorialMapController>.Instance.LockMap();
		// Attached before GoToNode is called, so an end event raised during that call is not
		// missed.
		Singleton<TutorialMapController>.Instance.OnCameraMovementEnded += HandleOnAutoMovingEnded;
		Singleton<TutorialMapController>.Instance.GoToNode(nodeLevelIndex, time);
		yield return null;
	}

	private void HandleOnAutoMovingEnded()
	{
		Singleton<TutorialMapController>.Instance.OnCameraMovementEnded -= HandleOnAutoMovingEnded;
		Singleton<TutorialMapController>.Instance.UnlockMap(true);
		tutorialFinished = true;
	}

	private void HandleOnLevelButtonsReady()
	{
		AbstractPathDrawer.OnLevelButtonsReady -= HandleOnLevelButtonsReady;
		pathDrawerReady = true;
	}
}
