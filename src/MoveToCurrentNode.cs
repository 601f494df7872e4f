/*
 * Flow step that always runs, moves the map camera to a chosen node, and completes when the
 * camera's auto move ends. The node comes from the level number cached from the game, or from the
 * progression's next level for the chapter named after the path drawer.
 */
using System;
using System.Collections;
using DG.Tweening;
using ElmeNex.Core.Utils;
using ObnoNex.AppManager;
using ObnoNex.blackBoard;
using ObnoNex.Maps;
using UnityEngine.Events;

public class MoveToCurrentNode : FlowAction
{
	protected override void Init()
	{
		this.nextLevelIndex = Singleton<DordaTo>.Instance.memoryCard.GetProgression.GetNextLevelFromChapter(Singleton<MapController>.Instance.pathDrawer.name);
	}

	protected override IEnumerator CheckCondition(Action<bool> hasToRun)
	{
		hasToRun(true);
		yield return null;
		yield break;
	}

	protected override void Action()
	{
		// The static event is not filtered, so any auto move that ends completes this step.
		MovePathCameraBehaviour.OnAutoMovingEnded += this.OnAutomovingEnded;
		int levelIndex = 0;
		if (Singleton<MapController>.Instance.cameFromGameBlackBoardCached)
		{
			if (Singleton<DordaTo>.Instance.eventsController.InEvent && !Singleton<MapController>.Instance.isWinBlackboardCached)
			{
				levelIndex = this.nextLevelIndex;
			}
			else
			{
				// Example: returning from level 5, other than after losing inside an event,
				// targets index 4.
				levelIndex = Singleton<MapController>.Instance.levelNumberBlackBoardCached - 1;
			}
		}
		else
		{
			levelIndex = this.nextLevelIndex;
		}
		Singleton<MapController>.Instance.moveCameraBehaviour.StartAutoMoveTween(levelIndex, this.movingSpeed, true, Ease.InOutQuad);
	}

	private void OnAutomovingEnded(bool b)
	{
		MovePathCameraBehaviour.OnAutoMovingEnded -= this.OnAutomovingEnded;
		base.ActionCompleted();
	}

	private int nextLevelIndex;

	public float movingSpeed = 0.5f;
}
