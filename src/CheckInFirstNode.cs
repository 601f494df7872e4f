/*
 * Flow step that runs only when the next level index for the chapter named after the path drawer
 * is 0, and completes immediately.
 */
using System;
using System.Collections;
using ElmeNex.Core.Utils;
using ObnoNex.AppManager;
using ObnoNex.Maps;
using UnityEngine.Events;

public class CheckInFirstNode : FlowAction
{
	protected override void Init()
	{
		this.nextLevelIndex = Singleton<DordaTo>.Instance.memoryCard.GetProgression.GetNextLevelFromChapter(Singleton<MapController>.Instance.pathDrawer.name);
	}

	protected override IEnumerator CheckCondition(Action<bool> hasToRun)
	{
		hasToRun(this.nextLevelIndex == 0);
		yield return null;
		yield break;
	}

	protected override void Action()
	{
		base.ActionCompleted();
	}

	private int nextLevelIndex;
}
