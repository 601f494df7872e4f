using System;
using System.Collections.Generic;
using ElmeNex.Core.Utils;

/// <summary>
/// Base for analytics backends: each one implements every event, and Init must run before any event
/// that uses the manager.
/// </summary>
public abstract class IAnalyticsEvents
{
		/// <summary>
		/// Stays null until Init runs.
		/// </summary>
		protected AnalyticsManager manager;
		/// <summary>
		/// Logging is off until SetLogEvents(true) is called.
		/// </summary>
		protected bool logEvents = false;
	 
	///
	/// FLOW EVENTS
	///

	///<summary>
	/// Used when a user opens the the app. 
	/// It starts the user session and is used for segmentation based in FREQUENCY.
	///</summary>
	public abstract void Session_Start(string playerId, int hardCoins_balance, int softCoins_balance,
		Dictionary<string, int> powerUps_balance, int maxLevel, int maxLevelTier, int overallTierTally,
		int consecutiveFailCount, bool facebookConnected, string planetName, bool notificationsNotPrompted, bool notificationsRejected, 
		bool notificationsAccepted, int lastLevel);
	
	///<summary>
	/// Used when the user manually minimizes the app or session times out, 
	/// used to sum a users lifetime play time.
	///</summary>
	public abstract void Session_End(int hardCoins_balance, int softCoins_balance,
		Dictionary<string, int> powerUps_balance, int maxLevel, int maxLevelTier, int overallTierTally,
		int consecutiveFailCount, bool facebookConnected, string planetName, bool notificationsNotPrompted, bool notificationsRejected, 
		bool notificationsAccepted, int lastLevel);

	/// <summary>
	/// GAME ACTION EVENTS
	/// Used to send analytics data related to a user doing something (in the game)
	/// </summary>



	/// <summary>
	/// User Action: Start
	/// Used when a user starts a level.
	/// </summary>
	public abstract void GameAction_Start(string playerId, string mapID, int level, int tier, int num_powerups_used, string missionId, int continue_offer);

	/// <summary>
	/// User Action: Fail
	/// Used when a user fails a level because of negative reasons (e.g. they lost the match by playing the pieces beyond the number of moves available).
	/// </summary>
	public abstract void GameAction_Fail(string playerId, string mapID, int level, int moves_remaining, float percent_completed, int tier, int num_powerups_used, string missionId, int reshuffles, int triggerTiles, int freeFalls, int continue_offer, string dynamic_dif, float param_dynamic, int extra_moves);

	/// <summary>
	/// User Action: Success
	/// Used when a user completes a level by achieving the target goal.
	/// </summary>
	public abstract void GameAction_Success(string playerId, string mapID, int level, int moves_remaining, int tier, int num_powerups_used, string missionId, int reshuffles, int triggerTiles, int freeFalls, int continue_offer, string dynamic_dif, float param_dynamic, int extra_moves);

	/// <summary>
	/// User Action: SoftFail
	/// Used when a user fails a level because of reasons that are unrelated to gameplay (e.g. someone calls the phone and places a call, the OS terminates the app, etc.).
	/// </summary>
	public abstract void GameAction_SoftFail(string playerID, string mapID, int level, float percent_completed, int tier, int num_powerups_used, string missionId, int reshuffles, int triggerTiles, int freeFalls, int continue_offer, string dynamic_dif, float param_dynamic, int extra_moves);

	/// <summary>
	/// User Action: Abandon
	/// Used when a user leaves the game before finishing the executed level.
	/// </summary>
	public abstract void GameAction_Abandon(string playerID, string mapID, int level, int moves_remaing, float percent_completed, int tier, int num_powerups_used, string missionId, int reshuffles, int triggerTiles, int freeFalls, int continue_offer, string dynamic_dif, float param_dynamic, int extra_moves);

	/// <summary>
	/// User Action: Use Power-up
	/// Triggered when a user uses a pre or in-level power-up.
	/// </summary>
	public abstract void GameAction_UsePowerUp(string playerID, string mapID, string powerup_name, int level, float percent_completed, int tier, int continue_offer, string dynamic_dif, float param_dynamic, int extra_moves);

	/// <summary>
	/// User Action: Charge Power-up
	/// Triggered when a user charges a pre or in-level power-up.
	/// NOTE: For soft currency powerups, event should be triggered when soft currency is converted into powerups
	/// </summary>
	public abstract void GameAction_ChargePowerUp(string playerID, string mapID, string powerup_name, int level, float percent_completed, int tier);

	/// <summary>
	/// User Action: AgeGate
	/// Used when a user sends his birth date to validate whether or not they can play the application.
	/// </summary>
	public abstract void GameAction_AgeGate_Passed(string playerID, string age);

	/// <summary>
	/// User Action: Fail AgeGate
	/// Used when a user sends his birth date to validate whether or not they can play the application, but didin't passed because the birthday was "before" the limit.
	/// </summary>
	public abstract void GameAction_AgeGate_NoPassed(string playerID, string age);

	/// <summary>
	/// User Action: Notification
	/// Used to log a push notification opt in action.
	/// </summary>
	public abstract void GameAction_Notification(string playerID, string accepted);

	/// <summary>
	/// User Action: FTUE Start
	/// Used when a user starts the FTUE process.
	/// </summary>
	public abstract void GameAction_FTUE_Start(string playerID, string version);

	/// <summary>
	/// User Action: FTUE Step
	/// Used at each of the FTUE process's steps.
	/// </summary>
	public abstract void GameAction_FTUE_Step(string playerID, string version, string wich_ftue, string stepNumber);

	/// <summary>
	/// User Action: FTUE End
	/// Used when a user ends the FTUE process.
	/// </summary>
	public abstract void GameAction_FTUE_End(string playerID, string version);

	/// <summary>
	/// User Action Store Visited
	/// Used to log when a user opens or view the in-app store
	/// </summary>
	public abstract void GameAction_Store_Visited(string playerID, string location_where_store_was_launched, string map_ID, int max_level);

	/// <summary>
	/// User Action: Purchase Restored
	/// Used to log when a user restores an in-app purchase.
	/// </summary>
	public abstract void GameAction_Purchase_Restored(string playerID, string itemID);

	/// <summary>
	/// Viral Action: Sent
	/// Used when the user sends a request/item/gift to another user.
	/// </summary>
	public abstract void GameAction_Viral_Sent(string playerID, string sent_location, string sent_item, string otherSocialID, int level);

	/// <summary>
	/// Viral Action: Received
	/// Used when the user gets a request/item/gift from another user.
	/// </summary>
	public abstract void GameAction_Viral_Received(string playerID, string sent_location, string sent_item, string otherSocialID, int level);

	/// <summary>
	/// Viral Action: Request
	/// Used when the user asks for a request/item/gift
	/// </summary>
	public abstract void GameAction_Viral_Request(string playerID, string sent_location, string sent_item, string otherSocialID, int level);

	/// <summary>
	/// Mission Action: Assigned
	/// Used when a mission is assigned to a user
	/// </summary>
	public abstract void GameAction_Mission_Assigned(string playerID, string mapID, int missionID, string characterName, string type, int maxLevel, int levelNumber);

	/// <summary>
	/// Mission Action: Progress
	/// Used when a user progresses towards completing the mission's goal
	/// </summary>
	public abstract void GameAction_Mission_Progress(string playerID, string mapID, int missionID, string characterName, string type, int maxLevel, int levelNumber, float percentOfGoalCompleted);

	/// <summary>
	/// Mission Action: Complete
	/// Used when a user completes the mission's goal
	/// </summary>
	public abstract void GameAction_Mission_Complete(string playerID, string mapID, int missionID, string characterName, string type, int maxLevel, int levelNumber);

	/// <summary>
	/// Mission Action: Reward Collected
	/// Used when a user collects the mission reward.
	/// </summary>
	public abstract void GameAction_Mission_RewardCollect(string playerID, string mapID, int missionID, string characterName, string type, int maxLevel, int levelNumber);

	/// <summary>
	/// Character Action: Level Up
	/// Used whenever a user levels up a character.
	/// </summary>
	public abstract void GameAction_Character_LevelUp(string playerID, string mapID, int characterLevel, string characterName, int missionID, int maxLevel, int levelNumber);
	
	
	/// <summary>
	/// User Action: DLC View
	/// Used whenever the user views a DLC
	/// </summary>
	public abstract void GameAction_View_Dlc (string playerID, string dlcID);
	
	/// <summary>
	/// User Action: DLC Cancel
	/// Used whenever the user cancels a DLC
	/// </summary>
	public abstract void GameAction_Cancel_Dlc(string playerID, string dlcID);
	
	/// <summary>
	/// User Action: DLC Start
	/// Used whenever the user initiates a DLC
	/// </summary>
	public abstract void GameAction_Initiate_Dlc(string playerID, string dlcID);
	
	/// <summary>
	/// User Action: DLC Complete
	/// Used whenever a DLC completes
	/// </summary>
	public abstract void GameAction_Complete_Dlc(string playerID, string dlcID);
	
	/// <summary>
	/// User Action: DLC Fail
	/// Used whenever a DLC fails/errors
	/// </summary>
	public abstract void GameAction_Fail_Dlc(string playerID, string dlcID, string failureReason);

	/// <summary>
	/// PAYMENT ACTION EVENTS
	/// Used to log an in-app purchase (payment) event.
	/// </summary>
	public abstract void PaymentAction(string playerID, string map_ID, string location_bought, int tier, int quantity,
		string productId, string productName, double productPrice, string currency, float amount_paid, bool isConsumable,
		int level, string locale, string base64Receipt);
	
	/// <summary>
	/// If also receipt validation request is needed, the receipt to be sent can be sent in base64 with the payment action request
	/// (or in a different request if preferred).
	/// </summary>
	public abstract void ReceiptValidation(string playerID, string itemId, string receiptId, int errorCode);

	
	/// VIRTUAL ECONOMY EVENTS
	///

	/// <summary>
	/// Used to track when a user spends hard or soft currency in any transaction.
	/// </summary>
	public abstract void VirtualEconomy_UserPurchase(string item, string currency, int cost, int quantity);

	/// <summary>
	/// Used to track the amount of hard or soft currency given to the user in any situation
	/// </summary>
	public abstract void VirtualEconomy_CurrencyGiven(string givenCurrency, double amount, string reason);

	/// <summary>
	/// Used to track a user purchasing an item in the game (any item that costs hard or soft currency but isn't a power up or part of an adjustment to a power up.)
	/// </summary>
	public abstract void VirtualEconomy_ItemPurchase(string item_name, int level, string location);

	/// <summary>
	/// Used to log a user purchasing hard or soft currency with real money
	/// location = where this action happened (e.g. inAppStore)
	/// </summary>
	public abstract void VirtualEconomy_CurrencyPurchase(string playerID, string currencyName, int level, string location,
			int amount, string appStoreProductId, float coinsBalance, string appStoreCost, string appStoreCurrency,
			string appStoreId, string durability, string purchaseLocationContext, string mapId, int levelTier);

	/// <summary>
	/// Used to log a user spending hard or soft currency on a item in the game (a power up, a tile upgade, etc)
	/// </summary>
	public abstract void VirtualEconomy_CurrencyUsed(string playerID, string currencyName, int level, string location,
			int cost, string item_coin_used_for, string itemCategory, float coinsBalance, string durability,
			string purchaseLocationContext, string mapId, int levelTier);

	/// <summary>
	/// Used to log a user earning hard or soft currency in the game
	/// </summary>
	public abstract void VirtualEconomy_CurrencyEarned(string playerID, string currencyName, int level, string location,
		int amount, float coinsBalance, string purchaseLocationContext, string mapId, int levelTier, string currencySource);

	/// <summary>
	/// Used to log a user earning a power up in the game
	/// </summary>
	public abstract void VirtualEconomy_BoosterEarned(string playerID, string boosterName, int level, string location, int amount,
		string purchaseLocationContext, string mapId, int levelTier, string powerUpSource);

	///
	/// PLAYER INFO EVENTS
	///

	/// <summary>
	/// Used to send users data from mobile app periodically to update segmentation.
	/// </summary>
	public abstract void PlayerInfo_SendPlayerInfo(string playerID, int powerUpBalance, int hardCurrencyBalance, 
		int softCurrencyBalance, int level, string mapId);

	///
	/// SOCIAL FUNCTION EVENTS
	///

	public abstract void SocialFunctions_NotificationLauchApp();
	/// <summary>
	/// Sent when the player accepts the notification subscription.
	/// </summary>
	public abstract void SocialFunctions_SubscribeNotificationAccepted();
	/// <summary>
	/// Sent when the player denies the notification subscription.
	/// </summary>
	public abstract void SocialFunctions_SubscribeNotificationDenied();

	///
	/// AD EVENTS
	////

	public abstract void AdAction_FreeGiftAvailable(string playerID, string placement, string action);
	/// <summary>
	/// Same parameters as AdAction_FreeGiftAvailable, for the rate-us placement.
	/// </summary>
	public abstract void AdAction_RateUs(string playerID, string placement, string action);

	///
	/// TEST IMPRESSIONS
	///

	/// <summary>
	/// To log when a user sees a test variant
	/// 
	///For multivariate and A/B tests the control value sent will always be 0 for the control (the “no change” value) 
	/// and 1 for the variant.
	/// </summary>
	public abstract void TestImpression (string playerID, int control, string test, int variant, string description);

	///
	/// USER DATA
	///

	/// <summary>
	/// Used to Initialize or save user data
	/// </summary>
	public abstract void UserData(int hardCoins_balance, int softCoins_balance, Dictionary<string, int> powerUps_balance, 
		int maxLevel, int maxLevelTier, int overallTierTally, int consecutiveFailCount, bool facebookConnected, 
		string planetName, bool notificationsNotPrompted, bool notificationsRejected, bool notificationsAccepted, int lastLevel);

	///
	/// TIMING EVENTS
	/// Used to measure the time a user takes to complete a level
	/// Please call the Timing Start action when the first screen of the level is
	/// displayed to the player, and the Timing End action when the player has reached the
	/// result screen.
	/// 
	/// It is also equally acceptable to send timing information for what you believe is an appropriate
	/// portion of the level.
	/// </summary>
	public abstract void Timing_Step_Timing(string playerID, int elapsed_time, string map_ID, int player_level, int tier);


	///
	/// NAVIGATION EVENTS
	///

	/// <summary>
	/// Description: Event triggered when a user lands on any screen within the application.
	/// Also, this action could fire when reopening the game but into a different screen than the
	/// previous page.
	/// If is passed "undefined" like string in de events string parameters, avoid send the data.
	/// </summary>
	public abstract void Page_View(string screen_name, string from_location);

	/// <summary>
	/// DESCRIPTION: Event triggered when a user engages in actions that change from one screen
	/// to another.
	/// </summary>
	public abstract void Navigation_Action(string button_pressed, string from_location, string to_location);
	
	/// CUSTOME EVENTS
	///

	/// <summary>
	/// Metodo opcional. 
	/// Used to Initialize vars, paths, etc. that is needed on manager (optional) 
	/// </summary>
	public virtual void Init(AnalyticsManager _manager)
	{
			
		// Overrides must call the base method, or manager stays null.
		manager = _manager;
	}
	
	/// <summary>
	///  SET LOG METHOD, Use it with the parameter active True for Activate de logs debug in persistent events, or false for disable de logs.
	/// If not activated, for default he Logs is disabled
	/// </summary>
	public void SetLogEvents(bool active)
	{
		// Only stores the flag; each implementation decides whether to read it.
		logEvents = active;
	}

}
