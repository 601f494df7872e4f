/*
 * Flow step that refreshes the map mission data in Init and runs only when there are map missions
 * to show. It then starts the map missions process and completes when MissionsManager raises its
 * static finish event, removing its own handler first.
 */
using System.Collections;
using ElmeNex.Core.Utils;

using ObnoNex.Missions;
using ObnoNex.AppManager;

	public class ShowMissions : FlowAction
	{
		protected override void Init()
		{
			Singleton<DordaTo>.Instance.missionsManager.UpdateMapMissionsData();
		}

		protected override IEnumerator CheckCondition(System.Action<bool> hasToRun)
		{
			hasToRun(Singleton<DordaTo>.Instance.missionsManager.HasMapMissionsToShow);
			yield return null;
		}

		protected override void Action()
		{
			MissionsManager.OnFinishMapMissionsProcess += OnFinishMapMissionsProcess;
			Singleton<DordaTo>.Instance.missionsManager.ExecuteMapMissionsProcess(true, true, true);
		}

		private void OnFinishMapMissionsProcess()
		{
			MissionsManager.OnFinishMapMissionsProcess -= OnFinishMapMissionsProcess;
			ActionCompleted();
		}
	}
