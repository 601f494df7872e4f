using System;
using Core.Json;
using Core.Json.Levels;
using ElmeNex.Core.Utils;
using ObnoNex.AppManager;
using ObnoNex.blackBoard;
using SaveGame.Slots;
using UnityEngine;

/// <summary>
/// Eases a level for a player who is stuck on it: when a level starts its severity (0 none, up to
/// the configured maximum) is worked out from the failed tries (the board's own configuration for
/// the difficulty played, else the global one) and from the time since the first try, and the
/// higher of both is kept. Nothing happens when the settings turn dynamic difficulty off.
/// </summary>
public class DynamicDifficultyController : MonoBehaviour
{
	public enum DynamicDifficultyMode
	{
		None = 0,
		Retries = 1,
		TimeSpan = 2
	}

	private const string FIRST_TRY_KEY = "DynamicDifficulty_FirstTry_{0}_{1}";

	private bool enabledBySettings;
	private DynamicDifficultyConfiguration globalRetriesConfiguration;
	private DynamicDifficultyConfigurationByTimeSpan globalTimeSpanConfiguration;

	/// <summary>
	/// Severity of the level being played.
	/// </summary>
	public float CurrentSeverity { get; private set; }

	public DynamicDifficultyMode CurrentMode { get; private set; }

	public void InitComponent()
	{
		Core.Json.Areas.Settings settings = Singleton<DordaTo>.Instance.configuration.settings;
		enabledBySettings = settings.DynamicDifficultyEnabled;
		globalRetriesConfiguration = settings.DynamicDifficultyRetriesGlobalConfiguration;
		globalTimeSpanConfiguration = settings.DynamicDifficultyTimeSpanGlobalConfiguration;

		Match3Logic.OnLevelPreLoaded -= HandleOnLevelPreLoaded;
		Match3Logic.OnWinGame -= HandleOnWinGame;
		Match3Logic.OnLoseGame -= HandleOnLoseGame;
		Match3Logic.OnLevelPreLoaded += HandleOnLevelPreLoaded;
		Match3Logic.OnWinGame += HandleOnWinGame;
		Match3Logic.OnLoseGame += HandleOnLoseGame;
	}

	private void OnDestroy()
	{
		Match3Logic.OnLevelPreLoaded -= HandleOnLevelPreLoaded;
		Match3Logic.OnWinGame -= HandleOnWinGame;
		Match3Logic.OnLoseGame -= HandleOnLoseGame;
	}

	private void HandleOnLevelPreLoaded()
	{
		UpdateCurrentSeverity();
	}

	/// <summary>
	/// A won level starts counting from scratch the next time.
	/// </summary>
	private void HandleOnWinGame()
	{
		BlackBoard blackBoard = Singleton<BlackBoard>.Instance;
		if (blackBoard != null)
		{
			PlayerPrefs.DeleteKey(string.Format(FIRST_TRY_KEY, blackBoard.chapterName, blackBoard.LevelNumber));
		}
	}

	/// <summary>
	/// A lost level counts one more failed try in the progression (a win resets it), saved at once.
	/// </summary>
	private void HandleOnLoseGame()
	{
		BlackBoard blackBoard = Singleton<BlackBoard>.Instance;
		DordaTo dordaTo = Singleton<DordaTo>.Instance;
		if (blackBoard != null && dordaTo.memoryCard != null && dordaTo.memoryCard.GetProgression != null)
		{
			dordaTo.memoryCard.GetProgression.UpdateLevelRetryCounter(blackBoard.chapterName, "coreMemories", blackBoard.LevelNumber - 1);
			dordaTo.SaveGame();
		}
	}

	/// <summary>
	/// Works out the severity of the level on the BlackBoard and remembers when it was first tried.
	/// </summary>
	public void UpdateCurrentSeverity()
	{
		CurrentSeverity = 0f;
		CurrentMode = DynamicDifficultyMode.None;
		BlackBoard blackBoard = Singleton<BlackBoard>.Instance;
		if (!enabledBySettings || blackBoard == null || blackBoard.Level == null)
		{
			return;
		}

		string firstTryKey = string.Format(FIRST_TRY_KEY, blackBoard.chapterName, blackBoard.LevelNumber);
		DateTime now = UnbiasedTime.Instance.Now();
		if (!PlayerPrefs.HasKey(firstTryKey))
		{
			PlayerPrefs.SetString(firstTryKey, now.Ticks.ToString());
		}
		long firstTryTicks;
		TimeSpan timeStuck = long.TryParse(PlayerPrefs.GetString(firstTryKey), out firstTryTicks) ? now - new DateTime(firstTryTicks) : TimeSpan.Zero;

		int retries = 0;
		DordaTo dordaTo = Singleton<DordaTo>.Instance;
		if (dordaTo.memoryCard != null && dordaTo.memoryCard.GetProgression != null)
		{
			AbstractLevelSlot slot = dordaTo.memoryCard.GetProgression.GetLevelInfo(blackBoard.chapterName, "coreMemories", blackBoard.LevelNumber - 1);
			retries = slot != null ? slot.retries : 0;
		}

		Core.Json.Levels.BoardData board = blackBoard.Level.puzzle != null && blackBoard.Level.puzzle.Count > 0 ? blackBoard.Level.puzzle[0] : null;
		float retriesSeverity = GetSeverity(board, blackBoard.Difficulty, retries);
		float timeSeverity = globalTimeSpanConfiguration != null ? globalTimeSpanConfiguration.GetSeverity(timeStuck) : 0f;

		if (retriesSeverity <= 0f && timeSeverity <= 0f)
		{
			return;
		}
		if (retriesSeverity >= timeSeverity)
		{
			CurrentSeverity = retriesSeverity;
			CurrentMode = DynamicDifficultyMode.Retries;
		}
		else
		{
			CurrentSeverity = timeSeverity;
			CurrentMode = DynamicDifficultyMode.TimeSpan;
		}
	}

	/// <summary>
	/// The severity for that many failed tries of the board at the difficulty: the board's own
	/// configuration when it has dynamic difficulty on for that difficulty, else the global one.
	/// </summary>
	public float GetSeverity(Core.Json.Levels.BoardData board, BlackBoard.DifficultEnum difficulty, int retries)
	{
		if (!enabledBySettings)
		{
			return 0f;
		}
		DynamicDifficultyConfiguration configuration = globalRetriesConfiguration;
		if (board != null)
		{
			switch (difficulty)
			{
				case BlackBoard.DifficultEnum.Normal:
					if (board.dynamicDifficultyNormalEnabled) configuration = board.dynamicDifficultyConfigurationNormal;
					break;
				case BlackBoard.DifficultEnum.Expert:
					if (board.dynamicDifficultyExpertEnabled) configuration = board.dynamicDifficultyConfigurationExpert;
					break;
				case BlackBoard.DifficultEnum.Master:
					if (board.dynamicDifficultyMasterEnabled) configuration = board.dynamicDifficultyConfigurationMaster;
					break;
			}
		}
		return configuration != null ? configuration.GetSeverity(retries) : 0f;
	}
}
