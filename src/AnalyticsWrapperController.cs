using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using ElmeNex.Core.Utils;
using ObnoNex.AppManager;
using ObnoNex.blackBoard;
using ObnoNex.UI.Windows;
using UnityEngine;

/// <summary>
/// The game's side of analytics: owns the AnalyticsManager and turns what happens in the game
/// (session start and end, a level started, won, lost or left, power-ups used or charged,
/// continues offered and bought, special tiles made, shuffles and free falls) into its events,
/// with the level's data from the BlackBoard and the memory card.
/// </summary>
public class AnalyticsWrapperController : MonoBehaviour
{
	#region Inspector

	public AnalyticsManager analyticsManager;

	#endregion

	#region Members

	private bool initialized = false;
	private bool levelRunning = false;

	private int powerUpsUsed;
	private int continueOffers;
	private int extraMovesBought;
	private int reshuffles;
	private int triggerTiles;
	private int freeFalls;
	private float levelStartTime;

	#endregion

	#region Initialization

	public void InitComponent()
	{
		if (analyticsManager == null)
		{
			analyticsManager = GetComponentInChildren<AnalyticsManager>();
		}
		if (analyticsManager == null)
		{
			analyticsManager = gameObject.AddComponent<AnalyticsManager>();
		}
		EnsureConfiguration();
		analyticsManager.Init();

		if (!initialized)
		{
			Match3Logic.OnLevelLoaded += HandleOnLevelLoaded;
			Match3Logic.OnWinGame += HandleOnWinGame;
			Match3Logic.OnLoseGame += HandleOnLoseGame;
			Match3Logic.OnFreeFall += HandleOnFreeFall;
			BoardShuffleController.OnBoardShuffleRequired += HandleOnBoardShuffleRequired;
			PowerUpEffect.OnPUPUsed += HandleOnPUPUsed;
			SoftLosePanelWindowLogic.OnSoftLoseGame += HandleOnSoftLoseGame;
			PaymentsManager.OnVirtualItemAdded += HandleOnVirtualItemAdded;
			TriggerTilesSpawner.OnTriggerTileSpawned += HandleOnTriggerTileSpawned;
			DialogPanelWindowLogic.OnYesButtonClicked += HandleOnYesButtonClicked;
			initialized = true;
			SendSessionStart();
		}
	}

	/// <summary>
	/// A BlackBoard without analytics settings gets the defaults: the game's analytics service off
	/// and Swrve on for every platform.
	/// </summary>
	private void EnsureConfiguration()
	{
		BlackBoard blackBoard = Singleton<BlackBoard>.Instance;
		if (blackBoard == null)
		{
			return;
		}
		if (blackBoard.DMO == null)
		{
			blackBoard.DMO = new AnalyticsDMOConfig();
			blackBoard.DMO.enabled = false;
		}
		if (blackBoard.swrvePlatformConfig == null)
		{
			blackBoard.swrvePlatformConfig = new SwrvePlaftormsConfig();
		}
		List<SwrvePlaformConfig> platforms = new List<SwrvePlaformConfig>();
		if (blackBoard.swrvePlatformConfig.platformsConfig != null)
		{
			platforms.AddRange(blackBoard.swrvePlatformConfig.platformsConfig);
		}
		foreach (string platformId in new string[] { BlackBoard.SWRVE_PLATFORM_ID_IOS, BlackBoard.SWRVE_PLATFORM_ID_ANDROID, BlackBoard.SWRVE_PLATFORM_ID_AMAZON })
		{
			if (!platforms.Exists(p => p != null && p.platformId == platformId))
			{
				SwrvePlaformConfig platform = new SwrvePlaformConfig();
				platform.platformId = platformId;
				platform.platformSwrveConfig = new AnalyticsSwrveConfig();
				platforms.Add(platform);
			}
		}
		blackBoard.swrvePlatformConfig.platformsConfig = platforms.ToArray();
	}

	private void OnDestroy()
	{
		Match3Logic.OnLevelLoaded -= HandleOnLevelLoaded;
		Match3Logic.OnWinGame -= HandleOnWinGame;
		Match3Logic.OnLoseGame -= HandleOnLoseGame;
		Match3Logic.OnFreeFall -= HandleOnFreeFall;
		BoardShuffleController.OnBoardShuffleRequired -= HandleOnBoardShuffleRequired;
		PowerUpEffect.OnPUPUsed -= HandleOnPUPUsed;
		SoftLosePanelWindowLogic.OnSoftLoseGame -= HandleOnSoftLoseGame;
		PaymentsManager.OnVirtualItemAdded -= HandleOnVirtualItemAdded;
		TriggerTilesSpawner.OnTriggerTileSpawned -= HandleOnTriggerTileSpawned;
		DialogPanelWindowLogic.OnYesButtonClicked -= HandleOnYesButtonClicked;
	}

	#endregion

	#region Session

	private void OnApplicationPause(bool paused)
	{
		if (!initialized)
		{
			return;
		}
		if (paused)
		{
			SendSessionEnd();
		}
		else
		{
			SendSessionStart();
		}
	}

	private void SendSessionStart()
	{
		DordaTo dordaTo = Singleton<DordaTo>.Instance;
		if (dordaTo == null || dordaTo.memoryCard == null || dordaTo.memoryCard.user == null)
		{
			return;
		}
		string map = dordaTo.memoryCard.user.GetCurrentMap();
		int farthest = FarthestLevel(map);
		analyticsManager.Session_Start(analyticsManager.GetUserId(), dordaTo.memoryCard.currency.GetHardCoins(), dordaTo.memoryCard.currency.GetSoftCoins(),
			new Dictionary<string, int>(), farthest + 1, 0, 0, 0, false, map, true, false, false, farthest + 1);
	}

	private void SendSessionEnd()
	{
		DordaTo dordaTo = Singleton<DordaTo>.Instance;
		if (dordaTo == null || dordaTo.memoryCard == null || dordaTo.memoryCard.user == null)
		{
			return;
		}
		string map = dordaTo.memoryCard.user.GetCurrentMap();
		int farthest = FarthestLevel(map);
		analyticsManager.Session_End(dordaTo.memoryCard.currency.GetHardCoins(), dordaTo.memoryCard.currency.GetSoftCoins(),
			new Dictionary<string, int>(), farthest + 1, 0, 0, 0, false, map, true, false, false, farthest + 1);
	}

	private static int FarthestLevel(string map)
	{
		if (string.IsNullOrEmpty(map) || Singleton<DordaTo>.Instance.memoryCard.GetProgression == null)
		{
			return -1;
		}
		return Singleton<DordaTo>.Instance.memoryCard.GetProgression.FarthestLevelFinished(map, "coreMemories");
	}

	#endregion

	#region Level events

	private void HandleOnLevelLoaded()
	{
		powerUpsUsed = 0;
		continueOffers = 0;
		extraMovesBought = 0;
		reshuffles = 0;
		triggerTiles = 0;
		freeFalls = 0;
		levelStartTime = Time.time;
		levelRunning = true;
		analyticsManager.GameAction_Start(analyticsManager.GetUserId(), MapId, LevelNumber, Tier, powerUpsUsed, string.Empty, continueOffers);
	}

	private void HandleOnWinGame()
	{
		if (!levelRunning)
		{
			return;
		}
		levelRunning = false;
		analyticsManager.GameAction_Success(analyticsManager.GetUserId(), MapId, LevelNumber, RemainingMoves, Tier, powerUpsUsed, string.Empty,
			reshuffles, triggerTiles, freeFalls, continueOffers, DynamicDifficultyMode, DynamicDifficultySeverity, extraMovesBought);
		SendTiming();
	}

	private void HandleOnLoseGame()
	{
		if (!levelRunning)
		{
			return;
		}
		levelRunning = false;
		analyticsManager.GameAction_Fail(analyticsManager.GetUserId(), MapId, LevelNumber, RemainingMoves, PercentCompleted, Tier, powerUpsUsed, string.Empty,
			reshuffles, triggerTiles, freeFalls, continueOffers, DynamicDifficultyMode, DynamicDifficultySeverity, extraMovesBought);
		SendTiming();
	}

	/// <summary>
	/// The player leaves the level from the quit (or retry) question of the pause panel.
	/// </summary>
	private void HandleOnYesButtonClicked(WindowId windowId)
	{
		if (!levelRunning || windowId != WindowId.QuitLevelPopup)
		{
			return;
		}
		levelRunning = false;
		analyticsManager.GameAction_Abandon(analyticsManager.GetUserId(), MapId, LevelNumber, RemainingMoves, PercentCompleted, Tier, powerUpsUsed, string.Empty,
			reshuffles, triggerTiles, freeFalls, continueOffers, DynamicDifficultyMode, DynamicDifficultySeverity, extraMovesBought);
		SendTiming();
	}

	private void SendTiming()
	{
		analyticsManager.Timing_Step_Timing(analyticsManager.GetUserId(), Mathf.RoundToInt(Time.time - levelStartTime), MapId, LevelNumber, Tier);
	}

	private void HandleOnFreeFall()
	{
		freeFalls++;
	}

	private void HandleOnTriggerTileSpawned(AbstractTile tile)
	{
		triggerTiles++;
	}

	private void HandleOnBoardShuffleRequired()
	{
		reshuffles++;
	}

	private void HandleOnPUPUsed(PowerUpEffect powerUp)
	{
		powerUpsUsed++;
		if (levelRunning && powerUp != null)
		{
			analyticsManager.GameAction_UsePowerUp(analyticsManager.GetUserId(), MapId, powerUp.gameObject.name.Replace("(Clone)", string.Empty).Trim(),
				LevelNumber, PercentCompleted, Tier, continueOffers, DynamicDifficultyMode, DynamicDifficultySeverity, extraMovesBought);
		}
	}

	/// <summary>
	/// Out of moves, the player is offered to go on.
	/// </summary>
	private void HandleOnSoftLoseGame()
	{
		continueOffers++;
		analyticsManager.GameAction_SoftFail(analyticsManager.GetUserId(), MapId, LevelNumber, PercentCompleted, Tier, powerUpsUsed, string.Empty,
			reshuffles, triggerTiles, freeFalls, continueOffers, DynamicDifficultyMode, DynamicDifficultySeverity, extraMovesBought);
	}

	private void HandleOnVirtualItemAdded(VirtualItemData.VirtualItemIds itemId, int cost)
	{
		if (itemId == VirtualItemData.VirtualItemIds.MOVES)
		{
			extraMovesBought++;
		}
		else if (itemId.ToString().StartsWith("PU_"))
		{
			analyticsManager.GameAction_ChargePowerUp(analyticsManager.GetUserId(), MapId, itemId.ToString(), LevelNumber, PercentCompleted, Tier);
		}
	}

	#endregion

	#region Level data

	private static string MapId
	{
		get
		{
			BlackBoard blackBoard = Singleton<BlackBoard>.Instance;
			if (blackBoard != null && !string.IsNullOrEmpty(blackBoard.chapterName))
			{
				return blackBoard.chapterName;
			}
			DordaTo dordaTo = Singleton<DordaTo>.Instance;
			return dordaTo != null && dordaTo.memoryCard != null && dordaTo.memoryCard.user != null ? dordaTo.memoryCard.user.GetCurrentMap() : string.Empty;
		}
	}

	private static int LevelNumber
	{
		get { return Singleton<BlackBoard>.IsInstanceValid ? Singleton<BlackBoard>.Instance.LevelNumber : 0; }
	}

	/// <summary>
	/// Tiers count from 1: normal is tier 1.
	/// </summary>
	private static int Tier
	{
		get { return Singleton<BlackBoard>.IsInstanceValid ? (int)Singleton<BlackBoard>.Instance.Difficulty + 1 : 1; }
	}

	/// <summary>
	/// How the level was eased ("retries", "timespan"), empty when it was not.
	/// </summary>
	private static string DynamicDifficultyMode
	{
		get
		{
			DynamicDifficultyController controller = Singleton<DordaTo>.IsInstanceValid ? Singleton<DordaTo>.Instance.dynamicDifficultyController : null;
			return controller == null || controller.CurrentMode == DynamicDifficultyController.DynamicDifficultyMode.None ? string.Empty : controller.CurrentMode.ToString().ToLowerInvariant();
		}
	}

	private static float DynamicDifficultySeverity
	{
		get
		{
			DynamicDifficultyController controller = Singleton<DordaTo>.IsInstanceValid ? Singleton<DordaTo>.Instance.dynamicDifficultyController : null;
			return controller != null ? controller.CurrentSeverity : 0f;
		}
	}

	/// <summary>
	/// How much of the goal of the board being played is done, from 0 to 1.
	/// </summary>
	private static float PercentCompleted
	{
		get { return Singleton<Match3Manager>.IsInstanceValid && Singleton<Match3Manager>.Instance.WinConditions != null ? Singleton<Match3Manager>.Instance.WinConditions.CalculateObjectiveProgress() : 0f; }
	}

	private static int RemainingMoves
	{
		get
		{
			if (!Singleton<Match3Manager>.IsInstanceValid)
			{
				return 0;
			}
			LoseMoves loseMoves = Singleton<Match3Manager>.Instance.LoseCondition as LoseMoves;
			return loseMoves != null ? loseMoves.RemainingMoves : 0;
		}
	}

	#endregion

	#region Price format

	/// <summary>
	/// The number in a store's price text, whatever its currency sign and separators: "$1.99",
	/// "1,99 €", "1.234,50 kr" and "¥1,200" give 1.99, 1.99, 1234.5 and 1200. A text without
	/// digits gives 0.
	/// </summary>
	public static double GetFormatPriceToDoublePrice(string price)
	{
		if (string.IsNullOrEmpty(price))
		{
			return 0d;
		}
		StringBuilder digits = new StringBuilder();
		foreach (char c in price)
		{
			if (char.IsDigit(c) || c == '.' || c == ',')
			{
				digits.Append(c);
			}
		}
		string number = digits.ToString().Trim('.', ',');
		if (number.Length == 0)
		{
			return 0d;
		}
		int lastDot = number.LastIndexOf('.');
		int lastComma = number.LastIndexOf(',');
		int decimalSeparator = Math.Max(lastDot, lastComma);
		// A single separator followed by exactly three digits groups thousands ("1,200"); any
		// other last separator marks the decimals.
		if (decimalSeparator >= 0)
		{
			char separator = number[decimalSeparator];
			bool onlyOne = number.IndexOf(separator) == decimalSeparator && (separator == '.' ? lastComma < 0 : lastDot < 0);
			if (onlyOne && number.Length - decimalSeparator - 1 == 3)
			{
				decimalSeparator = -1;
			}
		}
		StringBuilder plain = new StringBuilder();
		for (int i = 0; i < number.Length; i++)
		{
			if (char.IsDigit(number[i]))
			{
				plain.Append(number[i]);
			}
			else if (i == decimalSeparator)
			{
				plain.Append('.');
			}
		}
		double result;
		return double.TryParse(plain.ToString(), NumberStyles.Float, CultureInfo.InvariantCulture, out result) ? result : 0d;
	}

	#endregion
}
