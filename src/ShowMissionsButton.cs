/*
 * Flow step that, when the missions manager reports active missions, shows the missions button and
 * completes within the same call.
 */
using System.Collections;
using ElmeNex.Core.Utils;

using ObnoNex.Missions;
using ObnoNex.AppManager;

public class ShowMissionsButton : FlowAction
{
	protected override void Init()
	{
	}

	protected override IEnumerator CheckCondition(System.Action<bool> hasToRun)
	{
		hasToRun(Singleton<DordaTo>.Instance.missionsManager.HasActiveMissions());
		yield return null;
	}

	protected override void Action()
	{
		Singleton<DordaTo>.Instance.missionsManager.ShowMissionsButton();
		ActionCompleted();
	}
}
