/*
 * Flow step that runs the map tutorials when the tutorials manager has some to show. Init stores
 * the current window's MapMainViewConfigurator. Action makes its top panel buttons interactable
 * while the tutorials run, and the finish handler turns them off again before completing. Both
 * steps leave the buttons alone when no configurator was found.
 */
using System.Collections;
using ElmeNex.Core.Utils;

using ObnoNex.AppManager;
using ObnoNex.Maps;
using ObnoNex.UI.Windows;

	public class ShowTutorial : FlowAction
	{
		private MapMainViewConfigurator mapMain;

		~ShowTutorial()
		{
			TutorialsManager.OnFinishRunningTutorials -= HandleOnFinishRunningTutorials;
		}

		protected override void Init()
		{
			mapMain = Singleton<WindowManager>.Instance.CurrentWindow.GetWindowComponent<MapMainViewConfigurator>();
		}

		protected override IEnumerator CheckCondition(System.Action<bool> hasToRun)
		{
			hasToRun(Singleton<DordaTo>.Instance.tutorialsManager.HasMapTutorialsToShow);
			yield return null;
		}

		protected override void Action()
		{
			if(mapMain != null)
			{
				mapMain.InteractableTopPanelButtons(true);
			}
			TutorialsManager.OnFinishRunningTutorials += HandleOnFinishRunningTutorials;
			Singleton<DordaTo>.Instance.tutorialsManager.ExecuteMapTutorials();
		}

		private void HandleOnFinishRunningTutorials()
		{
			TutorialsManager.OnFinishRunningTutorials -= HandleOnFinishRunningTutorials;
			if(mapMain != null)
			{
				mapMain.InteractableTopPanelButtons(false);
			}
			ActionCompleted();
		}
	}
