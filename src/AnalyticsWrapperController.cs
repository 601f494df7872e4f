using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using Core.Json;
using Core.Json.Missions;
using ElmeNex.Core.Utils;
using ObnoNex.AppManager;
using ObnoNex.blackBoard;
using ObnoNex.Missions;
using ObnoNex.UI.Windows;
using UnityEngine;

/// <summary>
/// The game's side of analytics: owns the AnalyticsManager and turns what happens in the game
/// (session start and end, a level started, won, lost or left, power-ups used or charged,
/// continues offered and bought, special tiles made, shuffles and free falls; the store visited,
/// currencies spent, earned and bought, power-ups earned, missions and characters' levels, the age
/// given, the rate popup and the windows shown) into its events, with the level's data from the
/// BlackBoard and the memory card, whose analytics area it keeps (levels and tiers played and won,
/// consecutive fails, step timings sent).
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
	private int hardCoinsAdded;
	private string lastPage = string.Empty;

	/// <summary>
	/// PlayerPrefs key (+ mission id) of the percent of a mission last sent, so that a mission is
	/// assigned, progresses and completes once whatever the missions manager reports again.
	/// </summary>
	private const string MISSION_SENT_KEY = "AnalyticsMission_";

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
			PaymentsManager.OnInitStoreShowing += HandleOnInitStoreShowing;
			PaymentsManager.OnVirtualProductPurchased += HandleOnVirtualProductPurchased;
			PaymentsManager.OnPurchasedSoftGate += HandleOnPurchasedSoftGate;
			PaymentsManager.OnAppStoreProductPurchased += HandleOnAppStoreProductPurchased;
			PaymentsManager.OnGiftHardCoins += HandleOnGiftHardCoins;
			PaymentsManager.OnGiftSoftCoins += HandleOnGiftSoftCoins;
			PaymentsManager.OnGiftPowerUp += HandleOnGiftPowerUp;
			MissionsManager.OnActivateMission += HandleOnMissionsChanged;
			MissionsManager.OnCompletedMission += HandleOnMissionsChanged;
			MissionsManager.OnCollectReward += HandleOnCollectReward;
			MissionsManager.OnCharacterLevelUp += HandleOnCharacterLevelUp;
			RenneZoWindowLogic.OnEnter += HandleOnWindowEnter;
			RenneZoWindowLogic.OnExit += HandleOnWindowExit;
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
		PaymentsManager.OnInitStoreShowing -= HandleOnInitStoreShowing;
		PaymentsManager.OnVirtualProductPurchased -= HandleOnVirtualProductPurchased;
		PaymentsManager.OnPurchasedSoftGate -= HandleOnPurchasedSoftGate;
		PaymentsManager.OnAppStoreProductPurchased -= HandleOnAppStoreProductPurchased;
		PaymentsManager.OnGiftHardCoins -= HandleOnGiftHardCoins;
		PaymentsManager.OnGiftSoftCoins -= HandleOnGiftSoftCoins;
		PaymentsManager.OnGiftPowerUp -= HandleOnGiftPowerUp;
		MissionsManager.OnActivateMission -= HandleOnMissionsChanged;
		MissionsManager.OnCompletedMission -= HandleOnMissionsChanged;
		MissionsManager.OnCollectReward -= HandleOnCollectReward;
		MissionsManager.OnCharacterLevelUp -= HandleOnCharacterLevelUp;
		RenneZoWindowLogic.OnEnter -= HandleOnWindowEnter;
		RenneZoWindowLogic.OnExit -= HandleOnWindowExit;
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
			SendUserData(true);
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
		SaveGame.Areas.Analytics saved = dordaTo.memoryCard.analytics;
		analyticsManager.Session_Start(analyticsManager.GetUserId(), dordaTo.memoryCard.currency.GetHardCoins(), dordaTo.memoryCard.currency.GetSoftCoins(),
			PowerUpsBalance(), saved.MaxLevelPlaying, MaxLevelTier, saved.OverallTierTally, saved.ConsecutiveFailCount, false, map, false,
			!AndroidPermissions.notificationsGranted, AndroidPermissions.notificationsGranted, saved.LastLevelPlaying);
	}

	/// <summary>
	/// The player's data as the save keeps it: at the session's end, or as an update after a level
	/// (with the player's wallet).
	/// </summary>
	private void SendUserData(bool sessionEnd)
	{
		DordaTo dordaTo = Singleton<DordaTo>.Instance;
		if (dordaTo == null || dordaTo.memoryCard == null || dordaTo.memoryCard.user == null)
		{
			return;
		}
		string map = dordaTo.memoryCard.user.GetCurrentMap();
		SaveGame.Areas.Analytics saved = dordaTo.memoryCard.analytics;
		int hardCoins = dordaTo.memoryCard.currency.GetHardCoins();
		int softCoins = dordaTo.memoryCard.currency.GetSoftCoins();
		Dictionary<string, int> powerUps = PowerUpsBalance();
		if (sessionEnd)
		{
			analyticsManager.Session_End(hardCoins, softCoins, powerUps, saved.MaxLevelPlaying, MaxLevelTier, saved.OverallTierTally, saved.ConsecutiveFailCount, false, map, false,
				!AndroidPermissions.notificationsGranted, AndroidPermissions.notificationsGranted, saved.LastLevelPlaying);
			return;
		}
		analyticsManager.UserData(hardCoins, softCoins, powerUps, saved.MaxLevelPlaying, MaxLevelTier, saved.OverallTierTally, saved.ConsecutiveFailCount, false, map, false,
			!AndroidPermissions.notificationsGranted, AndroidPermissions.notificationsGranted, saved.LastLevelPlaying);
		int powerUpsCount = 0;
		foreach (int quantity in powerUps.Values)
		{
			powerUpsCount += quantity;
		}
		analyticsManager.PlayerInfo_SendPlayerInfo(analyticsManager.GetUserId(), powerUpsCount, hardCoins, softCoins, saved.LastLevelPlaying, map);
	}

	private static Dictionary<string, int> PowerUpsBalance()
	{
		Dictionary<string, int> balance = new Dictionary<string, int>();
		foreach (ObnoNex.ItemSystem.PowerUp powerUp in Singleton<DordaTo>.Instance.memoryCard.items.powerUps.GetAllPowerUps())
		{
			balance[powerUp.name] = powerUp.quantity;
		}
		return balance;
	}

	/// <summary>
	/// The tier of the farthest level played, as it was last played.
	/// </summary>
	private static int MaxLevelTier
	{
		get { return Saved.GetLevelPlayingTier(Singleton<DordaTo>.Instance.memoryCard.user.GetCurrentMap(), DordaTo.CORE_MEMORY_KEY, Saved.MaxLevelPlaying); }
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
		Saved.LastLevelPlaying = LevelNumber;
		Saved.MaxLevelPlaying = Mathf.Max(Saved.MaxLevelPlaying, LevelNumber);
		Saved.SetLevelPlayingTier(MapId, DordaTo.CORE_MEMORY_KEY, LevelNumber, Tier);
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
		// The tally adds up the best tier won of every level.
		int wonTier = Saved.GetLevelWinTier(MapId, DordaTo.CORE_MEMORY_KEY, LevelNumber);
		if (Tier > wonTier)
		{
			Saved.OverallTierTally += Tier - wonTier;
			Saved.SetLevelWinTier(MapId, DordaTo.CORE_MEMORY_KEY, LevelNumber, Tier);
		}
		Saved.ConsecutiveFailCount = 0;
		SendTiming();
		Singleton<DordaTo>.Instance.SaveGame(false, null);
		SendUserData(false);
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
		Saved.ConsecutiveFailCount++;
		Singleton<DordaTo>.Instance.SaveGame(false, null);
		SendUserData(false);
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
	}

	/// <summary>
	/// The time a level took the first time it was won at its tier (the save keeps which were sent).
	/// </summary>
	private void SendTiming()
	{
		if (Saved.IsExecutedStepTiming(MapId, DordaTo.CORE_MEMORY_KEY, LevelNumber, Tier))
		{
			return;
		}
		Saved.SetExecutedStepTiming(MapId, DordaTo.CORE_MEMORY_KEY, LevelNumber, Tier);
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
		if (itemId == VirtualItemData.VirtualItemIds.HARD_COIN)
		{
			hardCoinsAdded += cost;
		}
		else if (itemId == VirtualItemData.VirtualItemIds.MOVES)
		{
			extraMovesBought++;
		}
		else if (itemId.ToString().StartsWith("PU_"))
		{
			analyticsManager.GameAction_ChargePowerUp(analyticsManager.GetUserId(), MapId, itemId.ToString(), LevelNumber, PercentCompleted, Tier);
		}
	}

	#endregion

	#region Economy

	/// <summary>
	/// The store opens, from the window on screen.
	/// </summary>
	private void HandleOnInitStoreShowing()
	{
		analyticsManager.GameAction_Store_Visited(analyticsManager.GetUserId(), Location, MapId, Saved.MaxLevelPlaying);
	}

	/// <summary>
	/// A package of the virtual store (moves, lives, power-up charges) bought with gems or discs.
	/// </summary>
	private void HandleOnVirtualProductPurchased(string virtualPaymentId, int cost)
	{
		hardCoinsAdded = 0;
		VirtualPaymentConfig config = Singleton<DordaTo>.Instance.paymentsManager.GetVirtualProductConfig(virtualPaymentId);
		if (config != null)
		{
			SendCurrencyUsed(config.currencyType, cost, config.virtualPayments[0].virtualItemId.ToString());
		}
	}

	private void HandleOnPurchasedSoftGate(VirtualPaymentCurrencyType currencyType, string chapterName, int levelNumber, int cost)
	{
		SendCurrencyUsed(currencyType, cost, VirtualItemData.VirtualItemIds.GATE.ToString());
	}

	/// <summary>
	/// Gems or discs spent on an item (its VirtualItemIds name, or what the game calls it), with the
	/// balance left. An item that is not a power-up is also an item purchase.
	/// </summary>
	public void SendCurrencyUsed(VirtualPaymentCurrencyType currencyType, int cost, string item)
	{
		bool gems = currencyType == VirtualPaymentCurrencyType.HARD_CURRENCY;
		string currency = gems ? DordaTo.HARD_COIN_KEY : DordaTo.SOFT_COIN_KEY;
		int balance = gems ? Singleton<DordaTo>.Instance.memoryCard.currency.GetHardCoins() : Singleton<DordaTo>.Instance.memoryCard.currency.GetSoftCoins();
		string durability = item == VirtualItemData.VirtualItemIds.GATE.ToString() ? "permanent" : "consumable";
		analyticsManager.VirtualEconomy_CurrencyUsed(analyticsManager.GetUserId(), currency, LevelNumber, Location, cost, item, item, balance, durability, Location, MapId, Tier);
		analyticsManager.VirtualEconomy_UserPurchase(item, currency, cost, 1);
		if (!item.StartsWith("PU_"))
		{
			analyticsManager.VirtualEconomy_ItemPurchase(item, LevelNumber, Location);
		}
	}

	/// <summary>
	/// A real-money product paid (its gems were added just before).
	/// </summary>
	private void HandleOnAppStoreProductPurchased(string productId)
	{
		ProductInfo product = Singleton<DordaTo>.Instance.paymentsManager.GetProductInfo(productId);
		int gems = hardCoinsAdded;
		hardCoinsAdded = 0;
		if (product == null)
		{
			return;
		}
		double price = GetFormatPriceToDoublePrice(product.price);
		analyticsManager.PaymentAction(analyticsManager.GetUserId(), MapId, Location, Tier, 1, productId, product.title, price, product.currencyCode, (float)price, true,
			LevelNumber, product.countryCode, string.Empty);
		analyticsManager.VirtualEconomy_CurrencyPurchase(analyticsManager.GetUserId(), DordaTo.HARD_COIN_KEY, LevelNumber, Location, gems, productId,
			Singleton<DordaTo>.Instance.memoryCard.currency.GetHardCoins(), product.formattedPrice, product.currencyCode, Application.platform.ToString(), "consumable", Location, MapId, Tier);
	}

	private void HandleOnGiftHardCoins(int amount)
	{
		SendCurrencyEarned(DordaTo.HARD_COIN_KEY, amount, Singleton<DordaTo>.Instance.memoryCard.currency.GetHardCoins());
	}

	private void HandleOnGiftSoftCoins(int amount)
	{
		SendCurrencyEarned(DordaTo.SOFT_COIN_KEY, amount, Singleton<DordaTo>.Instance.memoryCard.currency.GetSoftCoins());
	}

	/// <summary>
	/// Gems or discs given to the player (a reward, a gift), with the new balance.
	/// </summary>
	private void SendCurrencyEarned(string currency, int amount, int balance)
	{
		analyticsManager.VirtualEconomy_CurrencyEarned(analyticsManager.GetUserId(), currency, LevelNumber, Location, amount, balance, Location, MapId, Tier, "gift");
		analyticsManager.VirtualEconomy_CurrencyGiven(currency, amount, Location);
	}

	private void HandleOnGiftPowerUp(string powerUpName, int amount)
	{
		analyticsManager.VirtualEconomy_BoosterEarned(analyticsManager.GetUserId(), powerUpName, LevelNumber, Location, amount, Location, MapId, Tier, "gift");
	}

	#endregion

	#region Missions

	/// <summary>
	/// The missions manager reports the active and completed missions of the map each time it
	/// looks at them; each mission is sent as assigned, then as it progresses, then completed, once.
	/// </summary>
	private void HandleOnMissionsChanged(List<string> missionIds)
	{
		foreach (string missionId in missionIds)
		{
			AbstractMission mission = Singleton<DordaTo>.Instance.missionsManager.GetMission(missionId);
			if (mission == null)
			{
				continue;
			}
			int percent = Mathf.Min(Mathf.FloorToInt(mission.GetPercentageCompleted() * 100f), 100);
			bool assigned = PlayerPrefs.HasKey(MISSION_SENT_KEY + missionId);
			int sent = PlayerPrefs.GetInt(MISSION_SENT_KEY + missionId, 0);
			if (assigned && percent <= sent)
			{
				continue;
			}
			PlayerPrefs.SetInt(MISSION_SENT_KEY + missionId, percent);
			if (!assigned)
			{
				analyticsManager.GameAction_Mission_Assigned(analyticsManager.GetUserId(), mission.Character.chapterId, mission.orderId, mission.Character.characterName, mission.GetMissionType().ToString(), Saved.MaxLevelPlaying, LevelNumber);
			}
			if (percent >= 100)
			{
				analyticsManager.GameAction_Mission_Complete(analyticsManager.GetUserId(), mission.Character.chapterId, mission.orderId, mission.Character.characterName, mission.GetMissionType().ToString(), Saved.MaxLevelPlaying, LevelNumber);
			}
			else if (percent > sent)
			{
				analyticsManager.GameAction_Mission_Progress(analyticsManager.GetUserId(), mission.Character.chapterId, mission.orderId, mission.Character.characterName, mission.GetMissionType().ToString(), Saved.MaxLevelPlaying, LevelNumber, percent / 100f);
			}
		}
	}

	private void HandleOnCollectReward(string missionId)
	{
		AbstractMission mission = Singleton<DordaTo>.Instance.missionsManager.GetMission(missionId);
		analyticsManager.GameAction_Mission_RewardCollect(analyticsManager.GetUserId(), mission.Character.chapterId, mission.orderId, mission.Character.characterName, mission.GetMissionType().ToString(), Saved.MaxLevelPlaying, LevelNumber);
	}

	private void HandleOnCharacterLevelUp(string characterName, string missionId)
	{
		AbstractMission mission = Singleton<DordaTo>.Instance.missionsManager.GetMission(missionId);
		analyticsManager.GameAction_Character_LevelUp(analyticsManager.GetUserId(), mission.Character.chapterId, mission.Character.GetLevel(), characterName, mission.orderId, Saved.MaxLevelPlaying, LevelNumber);
	}

	#endregion

	#region Player's answers and screens

	public void SendAgeGate(int age)
	{
		analyticsManager.GameAction_AgeGate(analyticsManager.GetUserId(), age);
	}

	/// <summary>
	/// The rate popup shown after a won level ("show") and the player going to rate ("rate").
	/// </summary>
	public void SendRateUs(string action)
	{
		analyticsManager.AdAction_RateUs(analyticsManager.GetUserId(), MapId, action);
	}

	private void HandleOnWindowEnter(WindowId windowId)
	{
		analyticsManager.Page_View(windowId.ToString(), lastPage);
		lastPage = windowId.ToString();
	}

	/// <summary>
	/// The popup on top closing leaves the window under it as the last page.
	/// </summary>
	private void HandleOnWindowExit(WindowId windowId)
	{
		List<PopupWindow> popups = Singleton<WindowManager>.Instance.PopupStack;
		if (popups.Count > 0 && popups[popups.Count - 1].WindowId == windowId)
		{
			lastPage = (popups.Count > 1 ? popups[popups.Count - 2] : Singleton<WindowManager>.Instance.CurrentWindow).WindowId.ToString();
		}
	}

	#endregion

	#region Level data

	private static SaveGame.Areas.Analytics Saved
	{
		get { return Singleton<DordaTo>.Instance.memoryCard.analytics; }
	}

	/// <summary>
	/// Where the player is: the popup on top, else the window on screen.
	/// </summary>
	private static string Location
	{
		get
		{
			if (!Singleton<WindowManager>.IsInstanceValid)
			{
				return string.Empty;
			}
			Window window = Singleton<WindowManager>.Instance.CurrentPopup ?? Singleton<WindowManager>.Instance.CurrentWindow;
			return window != null ? window.WindowId.ToString() : string.Empty;
		}
	}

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
			LoseMoves loseMoves = Singleton<Match3Manager>.Instance.LoseCondition;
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
