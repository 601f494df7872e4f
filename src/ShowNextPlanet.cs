/*
 * Flow step that shows the next-planet popup after the player wins the last level of the current
 * chapter. CheckCondition combines the cached MapController win flags, compares the level number
 * with the chapter's node count and reads the stored stars of that level. It skips the step when
 * IsTimeToShowComingSoon matches the configured coming-soon level. Action launches a map
 * achievement and passes the next planet name to the popup when one exists. The step completes
 * once WindowManager reports that popup shown.
 */
using System.Collections;
using System.Collections.Generic;
using ElmeNex.Core.Utils;

using Core.Json.Levels;
using SaveGame.Slots;
using ObnoNex.AppManager;
using ObnoNex.blackBoard;
using ObnoNex.Maps;
using ObnoNex.Maps.Bases;
using ObnoNex.Maps.Bases.Abstract;
using ObnoNex.UI.Windows;

	public class ShowNextPlanet : FlowAction
	{
		private AbstractLevelButton levelButton;

		protected override void Init()
		{

		}

		protected override IEnumerator CheckCondition(System.Action<bool> hasToRun)
		{
			int currentLevelNumber = Singleton<BlackBoard>.Instance.LevelNumber;
			PlanetLevel levelDefinition = Singleton<BlackBoard>.Instance.Level as PlanetLevel;
			string currentChapterName = Singleton<DordaTo>.Instance.memoryCard.user.GetCurrentMap();
			// Level numbers start at 1 while slots start at 0, so level 5 reads slot 4.
			AbstractLevelSlot currentLevelInfo = Singleton<DordaTo>.Instance.memoryCard.GetProgression.GetLevelInfo(currentChapterName, "coreMemories", currentLevelNumber - 1);
			bool levelWon = Singleton<MapController>.Instance.cameFromGameBlackBoardCached && Singleton<MapController>.Instance.isWinBlackboardCached;
			// The last level is the one whose number equals the node count, for example level 20
			// on a 20-node path.
			bool isLastLevel = currentLevelNumber == Singleton<DordaTo>.Instance.configuration.progression.GetNodeCount(Singleton<MapController>.Instance.pathDrawer.name);
			bool isTimeToShowComingSoon = IsTimeToShowComingSoon();
			// True only when the slot exists and holds exactly 1 star.
			bool wonFirstTime = currentLevelInfo != null && currentLevelInfo.stars == 1;
			hasToRun(levelWon && isLastLevel && wonFirstTime && !isTimeToShowComingSoon);
			yield return null;
		}

		protected override void Action()
		{
			List<object> parameters = new List<object>();
			Singleton<DordaTo>.Instance.achievementController.LaunchNewAchievement(Singleton<BlackBoard>.Instance.chapterName, AchievementController.AchievementsTypes.Map);

			string nextPlanetName = LevelDataController.GetNextPlanet(Singleton<DordaTo>.Instance.memoryCard.user.GetCurrentMap());
			// With no next planet, the popup gets an empty parameter list.
			if(!string.IsNullOrEmpty(nextPlanetName))
			{
				parameters.Add(nextPlanetName);
			}

			WindowViewConfiguration independentPopup = new WindowViewConfiguration(parameters);
			(Singleton<WindowManager>.Instance.CurrentWindow.WindowViewConfigurator as MapMainViewConfigurator).EnableTopButtons(this);
			Singleton<WindowManager>.Instance.OnWindowShown += OnWindowShown;
			Singleton<WindowManager>.Instance.NavigateTo(WindowId.NextPlanetPopup, independentPopup, NavigationActionPriority.ExecuteIfReady);
		}

		private void OnWindowShown(Window window)
		{
			if(window.WindowId == WindowId.NextPlanetPopup)
			{
				Singleton<WindowManager>.Instance.OnWindowShown -= OnWindowShown;
				ActionCompleted();
			}
		}
		private bool IsTimeToShowComingSoon()
		{
			// Any missing singleton or settings object makes the check return false rather than
			// throw.
			if (Singleton<MapController>.Instance == null ||
				!Singleton<DordaTo>.IsInstanceValid ||
				Singleton<DordaTo>.Instance.configuration == null ||
				Singleton<DordaTo>.Instance.configuration.settings == null ||
				Singleton<DordaTo>.Instance.configuration.settings.ComingSoon == null)
			{
				return false;
			}
			
			var comingSoonSettings = Singleton<DordaTo>.Instance.configuration.settings.ComingSoon;
			string chapterName = comingSoonSettings.chapterName;
			int levelNumber = comingSoonSettings.levelNumber;
			bool endgame = comingSoonSettings.endgame;

			if (string.IsNullOrEmpty(chapterName)) return false;

			bool isTimeToShowComingSoon = false;
			int currentLevelNumber = Singleton<MapController>.Instance.levelNumberBlackBoardCached;
			bool isWin = Singleton<MapController>.Instance.isWinBlackboardCached;
			bool cameFromGame = Singleton<MapController>.Instance.cameFromGameBlackBoardCached;
			string currentChapterName = Singleton<BlackBoard>.Instance.chapterName;
			int totalNodes = Singleton<DordaTo>.Instance.configuration.progression.GetNodeCount(Singleton<MapController>.Instance.pathDrawer.name);
			// A configured level below zero or above the node count falls back to the last node,
			// so -1 on a 20-node path means level 20.
			if (levelNumber < 0 || levelNumber > totalNodes) levelNumber = totalNodes;

			// True only for a win that came from a game on the configured chapter and level, with
			// endgame off.
			if (isWin && cameFromGame && currentChapterName == chapterName && currentLevelNumber == levelNumber && !endgame)
			{
				isTimeToShowComingSoon = true;
			}
			else
			{
				isTimeToShowComingSoon = false;
			}

			return isTimeToShowComingSoon;
		}

	}
