/*
 * Flow step that marks the current event as completed during Init. This happens only when the map
 * cached a win, the blackboard level number equals the node count of the event chapter, and all of
 * that chapter's missions are finished. The step then runs if the event is flagged completed, and
 * completes at once.
 */
using System;
using System.Collections;
using ElmeNex.Core.Utils;
using ObnoNex.AppManager;
using ObnoNex.blackBoard;
using ObnoNex.Maps;
using UnityEngine.Events;

public class CheckEventComplete : FlowAction
{
	protected override void Init()
	{
		if (Singleton<MapController>.Instance.isWinBlackboardCached && Singleton<BlackBoard>.Instance.LevelNumber == Singleton<DordaTo>.Instance.configuration.progression.GetNodeCount(Singleton<DordaTo>.Instance.eventsController.CurrentEventChapterName) && Singleton<DordaTo>.Instance.missionsManager.IsChapterMissionsFinished(Singleton<DordaTo>.Instance.eventsController.CurrentEventChapterName))
		{
			Singleton<DordaTo>.Instance.eventsController.EventCompleted = true;
		}
	}

	protected override IEnumerator CheckCondition(Action<bool> hasToRun)
	{
		hasToRun(Singleton<DordaTo>.Instance.eventsController.EventCompleted);
		yield return null;
		yield break;
	}

	protected override void Action()
	{
		base.ActionCompleted();
	}
}
