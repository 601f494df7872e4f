using Core.Json;
using ElmeNex.Core.Utils;
using ObnoNex.AppManager;
using ObnoNex.blackBoard;
using ObnoNex.Maps;
using System.Collections;

/// <summary>
/// Flow step that shows the end-game popup after winning the last configured node of a chapter when
/// the configuration marks it as end game.
/// </summary>
public class ShowEndGame : FlowAction {

	private int nextLevelIndex;
	private int nodeCount;
	private MapController _mapController = null;

	protected override void Init () {

		_mapController = MapController.Instance;
		nextLevelIndex = DordaTo.Instance.memoryCard.GetProgression.GetNextLevelFromChapter (_mapController.pathDrawer.name);
		nodeCount = DordaTo.Instance.configuration.progression.GetNodeCount (_mapController.pathDrawer.name);

	}

	protected override IEnumerator CheckCondition (System.Action<bool> hasToRun) {

		// Same final-node requirement as the coming-soon step.
		bool hasToShow =
			BlackBoard.Instance.LevelNumber == DordaTo.Instance.configuration.progression.GetNodeCount (_mapController.pathDrawer.name) &&
			_mapController.cameFromGameBlackBoardCached &&
			_mapController.isWinBlackboardCached && 
			IsTimeToShowEndGame();

		hasToRun (hasToShow);

		yield return null;
	}

	protected override void Action () {

		WindowManager.Instance.OnWindowHidden += OnWindowHidden;
		DordaTo.Instance.achievementController.LaunchNewAchievement (BlackBoard.Instance.chapterName, AchievementController.AchievementsTypes.Map);
		// The popup is opened through the coming-soon window with a true flag as configuration.
		WindowViewConfiguration configuration = new WindowViewConfiguration(new System.Collections.Generic.List<object>{ true });
		WindowManager.Instance.NavigateTo(WindowId.ComingSoonPopup, configuration, NavigationActionPriority.ExecuteWhenReady);
	}

	private void OnWindowHidden (Window window)
	{
		// Completion waits for a window with the end-game id to be hidden, which is a different id
		// from the one navigated to.
		if (window.WindowId == WindowId.EndGamePopup) {
			WindowManager.Instance.OnWindowHidden -= OnWindowHidden;
			ActionCompleted();
		}
	}

	/// <summary>
	/// Comprueba si se cumplen las condiciones para mostrar el fin del juego.
	/// Su misión es evitar que se muestre si no vuelves de la partida al mapa
	/// Requisitos configuracion ComingSoon
	/// - chapterName != "" o null
	/// - levelNumber <= 0 √ NO		LAST √
	/// - endgame True √
	/// 
	/// Requisitos partida
	/// - Victoria
	/// - levelNumberBlackBoardCached == Chapter.LevelNumber = número de nodos
	/// - Coming soon: chapterName Blackboard == configuracion CS (entre chapters de planeta, no guacamelee/lightsabre)
	/// - end game: chapterName Blackboard != "" && levelNumberBlackBoardCached == Chapter.LevelNumber (en relatos también)
	/// </summary>
	/// <returns></returns>
	private bool IsTimeToShowEndGame ()
	{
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

		if (string.IsNullOrEmpty (csChapterName)) {
			return false;
		}

		bool hasToShow = false;

		int lastLevelIndex = _mapController.levelNumberBlackBoardCached;
		bool isWin = _mapController.isWinBlackboardCached;
		bool cameFromGame = _mapController.cameFromGameBlackBoardCached;
		string bbChapterName = BlackBoard.Instance.chapterName;
		int levelCount = DordaTo.Instance.configuration.progression.GetNodeCount (_mapController.pathDrawer.name);


		// Out-of-range configured levels are clamped to the last node, as in the coming-soon
		// check.
		if (csLevelNumber < 0 || csLevelNumber > levelCount) {
			csLevelNumber = levelCount;
		}

		if (isWin && cameFromGame &&
			bbChapterName == csChapterName &&
			lastLevelIndex == csLevelNumber &&
			endgame) { // END GAME!!

			hasToShow = true;

		} else {
			
			hasToShow = false;

		}

		return hasToShow;
	}

}
