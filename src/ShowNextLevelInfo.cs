/*
 * Flow step that opens the next level's info popup after a win brings the player back to the map.
 * Init works out the next level index for the current path and finds that level's button. The step
 * runs only when the three cached MapController flags are true and a button was found. If a popup
 * is already open, it waits until WindowManager reports a ready state with no popup, then opens
 * the info and completes once a matching window is shown.
 */
using System.Collections;
using System.Collections.Generic;
using ElmeNex.Core.Utils;

using ObnoNex.AppManager;
using ObnoNex.blackBoard;
using ObnoNex.Maps;
using ObnoNex.Maps.Bases;
using ObnoNex.Maps.Bases.Abstract;

	public class ShowNextLevelInfo : FlowAction
	{
		private MapController _mapController;
		private int nextLevelIndex;
		private AbstractLevelButton levelButton;

		/// <summary>
		/// Any shown window with one of these IDs completes the step.
		/// </summary>
		private readonly List<WindowId> nextLevelInfoID = new List<WindowId>() {
			WindowId.LevelInfoPopup,
			WindowId.LevelInfoPopup_simple,
			WindowId.EventLevelInfoPopup,
			WindowId.HeroicMemoryInfoPopup,
			WindowId.EventComingSoonPopup,
		};

		protected override void Init()
		{
			_mapController = Singleton<MapController>.Instance;
			nextLevelIndex = Singleton<DordaTo>.Instance.memoryCard.GetProgression.GetNextLevelFromChapter(_mapController.pathDrawer.name);
			levelButton = _mapController.pathDrawer.GetAbstractLevelButtonFromLevelIndex(nextLevelIndex);
		}

		protected override IEnumerator CheckCondition(System.Action<bool> hasToRun)
		{
			hasToRun(_mapController.isFarthestLevelBlackBoardCached && _mapController.cameFromGameBlackBoardCached && _mapController.isWinBlackboardCached && levelButton != null);
			yield return null;
		}

		protected override void Action()
		{
			if(Singleton<WindowManager>.Instance.CurrentPopup == null)
			{
				ShowLevelInfo();
			}
			else
			{
				Singleton<WindowManager>.Instance.OnStateChanged += WindowManagerStateChanged;
			}
		}
		private void WindowManagerStateChanged(bool ready)
		{
			if(ready && Singleton<WindowManager>.Instance.CurrentPopup == null)
			{
				// The handler is removed only once the condition holds, so changes that are not
				// ready, or that still have a popup open, keep it waiting.
				Singleton<WindowManager>.Instance.OnStateChanged -= WindowManagerStateChanged;
				ShowLevelInfo();
			}
		}

		private void ShowLevelInfo()
		{
			Singleton<WindowManager>.Instance.OnWindowShown += OnWindowShown;
			levelButton.OpenButtonLevelInfo();
		}

		private void OnWindowShown(Window window)
		{
			if(nextLevelInfoID.Contains(window.WindowId))
			{
				Singleton<WindowManager>.Instance.OnWindowShown -= OnWindowShown;
				ActionCompleted();
			}
		}


	}
