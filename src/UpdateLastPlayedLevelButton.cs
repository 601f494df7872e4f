/*
 * Flow step that, after a win, sets the star count on the button of the level just played and
 * completes at once.
 */
using System.Collections;
using ElmeNex.Core.Utils;

using ObnoNex.AppManager;
using ObnoNex.blackBoard;
using ObnoNex.Maps;
using ObnoNex.Maps.Bases;

	public class UpdateLastPlayedLevelButton : FlowAction
	{
		private MapController _mapController;

		protected override void Init()
		{
			_mapController = Singleton<MapController>.Instance;
		}

		protected override IEnumerator CheckCondition(System.Action<bool> hasToRun)
		{
			hasToRun(Singleton<MapController>.Instance.isWinBlackboardCached);
			yield return null;
		}

		protected override void Action()
		{
			// The cached level number starts at 1, so level 7 reads button and slot 6; the last
			// argument is true only when the level was not already completed.
			var levelButton = _mapController.pathDrawer.GetAbstractLevelButtonFromLevelIndex(_mapController.levelNumberBlackBoardCached - 1);
            levelButton.SetNumberOfStars(Singleton<DordaTo>.Instance.memoryCard.GetProgression.GetLevelInfo(Singleton<BlackBoard>.Instance.chapterName, "coreMemories", _mapController.levelNumberBlackBoardCached - 1).stars, !_mapController.wasAlreadyCompletedBlackBoardCached);
			ActionCompleted();
		}
	}
