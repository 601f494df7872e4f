/*
 * Flow step that runs after a win when AppRater says it is time. It shows the rate prompt and
 * completes once WindowManager hides the RatePopup window, removing its handler at that point.
 */
using System.Collections;
using ElmeNex.Core.Utils;

using ObnoNex.AppManager;
using ObnoNex.Maps;
using ObnoNex.UI.Windows;

	public class ShowRate : FlowAction
	{
		protected override void Init()
		{

		}

		protected override IEnumerator CheckCondition(System.Action<bool> hasToRun)
		{
			hasToRun(Singleton<MapController>.Instance.isWinBlackboardCached && AppRater.IsTimeToShowRate());
			yield return null;
		}

		protected override void Action()
		{
			Singleton<WindowManager>.Instance.OnWindowHidden += OnWindowHidden;
			AppRater.ShowRate();
		}

		private void OnWindowHidden(Window window)
		{
			if(window.WindowId == WindowId.RatePopup)
			{
				Singleton<WindowManager>.Instance.OnWindowHidden -= OnWindowHidden;
				ActionCompleted();
			}
		}
	}
