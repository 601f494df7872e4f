using Core.Json;
using ElmeNex.Core.Utils;
using ObnoNex.AppManager;
using ObnoNex.blackBoard;
using ObnoNex.Maps;
using System.Collections;

/// <summary>
/// Flow step that shows the coming-soon popup after winning the last configured node of a chapter,
/// unless the configuration marks it as end game.
/// </summary>
public class ShowComingSoon : FlowAction {
	
	private int nextLevelIndex;
	private int nodeCount;
	private MapController _mapController = null;

	protected override void Init () {

		_mapController = MapController.Instance;
		nextLevelIndex = DordaTo.Instance.memoryCard.GetProgression.GetNextLevelFromChapter (_mapController.pathDrawer.name);
		nodeCount = DordaTo.Instance.configuration.progression.GetNodeCount (_mapController.pathDrawer.name);

	}

	protected override IEnumerator CheckCondition (System.Action<bool> hasToRun) {

		// Requires the played level to equal the chapter's node count, so it only fires after
		// finishing the final node.
		bool hasToShow =
			BlackBoard.Instance.LevelNumber == DordaTo.Instance.configuration.progression.GetNodeCount (_mapController.pathDrawer.name) &&
			_mapController.cameFromGameBlackBoardCached &&
			_mapController.isWinBlackboardCached &&
			IsTimeToShowComingSoon();

		hasToRun (hasToShow);

		yield return null;
	}

	protected override void Action () {

		// Completes when the popup is shown, not when it is closed, so the flow continues behind
		// it.
		WindowManager.Instance.OnWindowShown += OnWindowShown;
		DordaTo.Instance.achievementController.LaunchNewAchievement (BlackBoard.Instance.chapterName, AchievementController.AchievementsTypes.Map);
		WindowManager.Instance.NavigateTo(WindowId.ComingSoonPopup, new WindowViewConfiguration(new System.Collections.Generic.List<object>{ false }), NavigationActionPriority.ExecuteWhenReady);
	}

	private void OnWindowShown (Window window)
	{
		if (window.WindowId == WindowId.ComingSoonPopup) {
			WindowManager.Instance.OnWindowShown -= OnWindowShown;
			ActionCompleted();
		}
	}

	/// <summary>
	/// Comprueba si se cumplen las condiciones para mostrar el CS.
	/// Su misión es evitar que se muestre si no vuelves de la partida al mapa
	/// Requisitos configuracion ComingSoon
	/// - chapterName != "" o null
	/// - levelNumber <= 0 √ NO		LAST √
	/// - endgame False √
	/// 
	/// Requisitos partida
	/// - Victoria
	/// - levelNumberBlackBoardCached == Chapter.LevelNumber = número de nodos
	/// - Coming soon: chapterName Blackboard == configuracion CS (entre chapters de planeta, no guacamelee/lightsabre)
	/// - end game: chapterName Blackboard != "" && levelNumberBlackBoardCached == Chapter.LevelNumber (en relatos también)
	/// </summary>
	/// <returns></returns>
	private bool IsTimeToShowComingSoon ()
	{
		// Missing managers or settings mean no popup instead of an error.
		if (_mapController == null ||
			!DordaTo.IsInstanceValid ||
			DordaTo.Instance.configuration == null ||
			DordaTo.Instance.configuration.settings == null ||
			DordaTo.Instance.configuration.settings.ComingSoon == null)
			return false;

		ComingSoonSettings config = DordaTo.Instance.configuration.settings.ComingSoon;

		string csChapterName = config.chapterName;
		int csLevelNumber = config.levelNumber;
		bool endgame = config.endgame;

		// An empty configured chapter disables the popup entirely.
		if (string.IsNullOrEmpty (csChapterName)) {
			return false;
		}

		bool hasToShow = false;

		int lastLevelIndex = _mapController.levelNumberBlackBoardCached;
		bool isWin = _mapController.isWinBlackboardCached;
		bool cameFromGame = _mapController.cameFromGameBlackBoardCached;
		string bbChapterName = BlackBoard.Instance.chapterName;
		int levelCount = DordaTo.Instance.configuration.progression.GetNodeCount (_mapController.pathDrawer.name);


		// A negative or too-large configured level means the last node; with 20 nodes, -1 or 25
		// both become 20.
		if (csLevelNumber < 0 || csLevelNumber > levelCount) {
			csLevelNumber = levelCount;
		}

		if (isWin && cameFromGame &&
			bbChapterName == csChapterName &&
			lastLevelIndex == csLevelNumber &&
			!endgame) { // COMING SOON!!

			hasToShow = true;

		} else {

			hasToShow = false;

		}

		return hasToShow;
	}



}
