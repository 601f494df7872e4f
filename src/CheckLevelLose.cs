/*
 * Flow step that runs only when the map was reached from a game without a cached win, and
 * completes at once.
 */
using System;
using System.Collections;
using ElmeNex.Core.Utils;
using ObnoNex.Maps;
using UnityEngine.Events;

public class CheckLevelLose : FlowAction
{
	protected override void Init()
	{
	}

	protected override IEnumerator CheckCondition(Action<bool> hasToRun)
	{
		hasToRun(Singleton<MapController>.Instance.cameFromGameBlackBoardCached && !Singleton<MapController>.Instance.isWinBlackboardCached);
		yield return null;
		yield break;
	}

	protected override void Action()
	{
		base.ActionCompleted();
	}
}
