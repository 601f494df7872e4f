/*
 * Queues analytics events in memory and posts them in batches, as JSON, to an HTTP endpoint. Init
 * reads the settings from the BlackBoard, or falls back to defaults. Each event override passes
 * Track a flat list of name/value pairs. Track builds a record, trims the queue and calls Flush
 * once enough records wait, and Flush starts the Send coroutine on the manager. Track, Flush and
 * Send share the pending list and the sending flag: sending allows one request at a time, and only
 * a successful response removes records from pending.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using ElmeNex.Core.Utils;
using ObnoNex.blackBoard;
using UnityEngine;
using UnityEngine.Networking;

/// <summary>
/// The game's own analytics service (DMO): every event becomes a record (name, time and its named
/// parameters) queued in order; once batchSize records wait they are posted as one JSON batch to the
/// configured url. A batch that cannot be sent stays queued for the next try; the queue keeps at
/// most maxQueuedEvents records, dropping the oldest.
/// </summary>
public class AnalyticsDMO : IAnalyticsEvents
{
	/// <summary>
	/// One queued event. Its parameters hold the values boxed as passed, and they become JSON only
	/// when a batch body is built or the log line is written.
	/// </summary>
	public class EventRecord
	{
		public string name;
		public DateTime time;
		public Dictionary<string, object> parameters;
	}

	/// <summary>
	/// Oldest record first. Records leave this list in two ways: the cap in Track trims them, or a
	/// successful Send removes its own batch by reference. Records added during a request therefore
	/// survive it.
	/// </summary>
	private readonly List<EventRecord> pending = new List<EventRecord>();
	/// <summary>
	/// Null until Init runs. Track and Flush both test it, so events reported before Init are
	/// queued without a cap and are not sent until a Track or Flush after Init.
	/// </summary>
	private AnalyticsDMOConfig config;
	/// <summary>
	/// True from the start of Send until its response has been handled. Flush does nothing
	/// meanwhile, so at most one request is in flight.
	/// </summary>
	private bool sending = false;

	public override void Init(AnalyticsManager _manager)
	{
		base.Init(_manager);
		// A missing BlackBoard, or one without DMO settings, gives a default AnalyticsDMOConfig.
		// Its url is empty, so Flush returns without sending, while records still queue up to the
		// cap.
		config = Singleton<BlackBoard>.IsInstanceValid ? Singleton<BlackBoard>.Instance.DMO : null;
		if (config == null)
		{
			config = new AnalyticsDMOConfig();
		}
	}

	/// <summary>
	/// Builds a record from alternating key and value arguments. For Track("X", "a", 1, "b"), i = 0
	/// passes (1 &lt; 3) and stores a = 1; i = 2 fails (3 &lt; 3), so the trailing key without a
	/// value is dropped. A repeated key keeps its last value, and a key that is not a string makes
	/// the cast throw.
	/// </summary>
	protected void Track(string eventName, params object[] keysAndValues)
	{
		EventRecord record = new EventRecord();
		record.name = eventName;
		// The time is taken in UTC when the event is reported, not when its batch is sent, so
		// retried records keep their original time.
		record.time = DateTime.UtcNow;
		record.parameters = new Dictionary<string, object>();
		for (int i = 0; i + 1 < keysAndValues.Length; i += 2)
		{
			record.parameters[(string)keysAndValues[i]] = keysAndValues[i + 1];
		}
		pending.Add(record);
		// Trims from the front: with maxQueuedEvents 500, the 501st record triggers RemoveRange(0,
		// 1), which drops the oldest. A cap of 0 empties the queue after every event.
		if (config != null && pending.Count > config.maxQueuedEvents)
		{
			pending.RemoveRange(0, pending.Count - config.maxQueuedEvents);
		}
		// Logging happens at track time, whether or not the record is ever sent.
		if (logEvents)
		{
			Debug.Log("[AnalyticsDMO] " + eventName + " " + JsonFx.Json.JsonWriter.Serialize(record.parameters));
		}
		// Mathf.Max keeps the threshold at 1 or more, so a batchSize of 0 or less asks for a send
		// on every event. With the default of 20, the twentieth pending record calls Flush. While
		// a request is running, Flush returns at once, and the waiting records go out on a later
		// Track that reaches the threshold.
		if (config != null && pending.Count >= Mathf.Max(1, config.batchSize))
		{
			Flush();
		}
	}

	/// <summary>
	/// Posts the queued records now; nothing happens without a url, a manager to run the request or
	/// while a batch is on its way.
	/// </summary>
	public void Flush()
	{
		// Any of these conditions makes Flush return with the queue untouched. The records stay
		// pending and go out on the next Flush that passes every test, including an explicit call
		// after the manager becomes active.
		if (sending || pending.Count == 0 || config == null || string.IsNullOrEmpty(config.url) || manager == null || !manager.isActiveAndEnabled)
		{
			return;
		}
		// The batch is a copy of pending at this moment, so records tracked while the request is
		// in flight are not part of it. Unity runs a coroutine up to its first yield inside
		// StartCoroutine, so sending is already true when Flush returns.
		manager.StartCoroutine(Send(new List<EventRecord>(pending)));
	}

	private IEnumerator Send(List<EventRecord> batch)
	{
		sending = true;
		// Body shape: {"appId": ..., "events": [{each parameter..., "event": name, "time": ...},
		// ...]}. appId is sent even when it is the empty default.
		Dictionary<string, object> body = new Dictionary<string, object>();
		body["appId"] = config.appId;
		List<Dictionary<string, object>> events = new List<Dictionary<string, object>>();
		foreach (EventRecord record in batch)
		{
			// Copies the parameters so that adding event and time leaves the stored record
			// unchanged for a retry. A tracked parameter named "event" or "time" is overwritten by
			// these two entries.
			Dictionary<string, object> e = new Dictionary<string, object>(record.parameters);
			e["event"] = record.name;
			// The "o" format gives round-trip ISO 8601 text; because the time came from
			// DateTime.UtcNow, it ends in Z.
			e["time"] = record.time.ToString("o");
			events.Add(e);
		}
		body["events"] = events;
		UnityWebRequest request = UnityWebRequest.Post(config.url, JsonFx.Json.JsonWriter.Serialize(body));
		// Execution resumes here on a later frame, once the request has finished or failed.
		yield return request.SendWebRequest();
		// A network failure and an HTTP error status both count as failure, and either one leaves
		// the whole batch in pending.
		if (!request.isNetworkError && !request.isHttpError)
		{
			foreach (EventRecord record in batch)
			{
				// Removal is by reference. A batch record already dropped by the cap is simply not
				// found, and records queued during the request stay where they are.
				pending.Remove(record);
			}
		}
		else if (logEvents)
		{
			Debug.LogWarning("[AnalyticsDMO] batch not sent: " + request.error);
		}
		// Cleared on both paths. Nothing is flushed again here, so failed or newer records wait
		// for the next Flush call.
		sending = false;
	}

	#region Events

	/// <summary>
	/// Each override passes its arguments to Track as key/value pairs, with the key spelled exactly
	/// as the parameter here (playerId in this event, playerID in most GameAction events). Changing
	/// a key changes the JSON field that is posted. powerUps_balance is a dictionary, so it goes
	/// out as a nested JSON object.
	/// </summary>
	public override void Session_Start(string playerId, int hardCoins_balance, int softCoins_balance, Dictionary<string, int> powerUps_balance, int maxLevel, int maxLevelTier, int overallTierTally, int consecutiveFailCount, bool facebookConnected, string planetName, bool notificationsNotPrompted, bool notificationsRejected, bool notificationsAccepted, int lastLevel)
	{
		Track("Session_Start", "playerId", playerId, "hardCoins_balance", hardCoins_balance, "softCoins_balance", softCoins_balance, "powerUps_balance", powerUps_balance, "maxLevel", maxLevel, "maxLevelTier", maxLevelTier, "overallTierTally", overallTierTally, "consecutiveFailCount", consecutiveFailCount, "facebookConnected", facebookConnected, "planetName", planetName, "notificationsNotPrompted", notificationsNotPrompted, "notificationsRejected", notificationsRejected, "notificationsAccepted", notificationsAccepted, "lastLevel", lastLevel);
	}

	/// <summary>
	/// Same fields as Session_Start without playerId. UserData further down sends this same set
	/// under its own event name.
	/// </summary>
	public override void Session_End(int hardCoins_balance, int softCoins_balance, Dictionary<string, int> powerUps_balance, int maxLevel, int maxLevelTier, int overallTierTally, int consecutiveFailCount, bool facebookConnected, string planetName, bool notificationsNotPrompted, bool notificationsRejected, bool notificationsAccepted, int lastLevel)
	{
		Track("Session_End", "hardCoins_balance", hardCoins_balance, "softCoins_balance", softCoins_balance, "powerUps_balance", powerUps_balance, "maxLevel", maxLevel, "maxLevelTier", maxLevelTier, "overallTierTally", overallTierTally, "consecutiveFailCount", consecutiveFailCount, "facebookConnected", facebookConnected, "planetName", planetName, "notificationsNotPrompted", notificationsNotPrompted, "notificationsRejected", notificationsRejected, "notificationsAccepted", notificationsAccepted, "lastLevel", lastLevel);
	}

	public override void GameAction_Start(string playerId, string mapID, int level, int tier, int num_powerups_used, string missionId, int continue_offer)
	{
		Track("GameAction_Start", "playerId", playerId, "mapID", mapID, "level", level, "tier", tier, "num_powerups_used", num_powerups_used, "missionId", missionId, "continue_offer", continue_offer);
	}

	/// <summary>
	/// Fail, Success, SoftFail and Abandon share the level counters: reshuffles, trigger tiles,
	/// free falls, continue offers, dynamic difficulty and extra moves. Success has no
	/// percent_completed and SoftFail no moves_remaining.
	/// </summary>
	public override void GameAction_Fail(string playerId, string mapID, int level, int moves_remaining, float percent_completed, int tier, int num_powerups_used, string missionId, int reshuffles, int triggerTiles, int freeFalls, int continue_offer, string dynamic_dif, float param_dynamic, int extra_moves)
	{
		Track("GameAction_Fail", "playerId", playerId, "mapID", mapID, "level", level, "moves_remaining", moves_remaining, "percent_completed", percent_completed, "tier", tier, "num_powerups_used", num_powerups_used, "missionId", missionId, "reshuffles", reshuffles, "triggerTiles", triggerTiles, "freeFalls", freeFalls, "continue_offer", continue_offer, "dynamic_dif", dynamic_dif, "param_dynamic", param_dynamic, "extra_moves", extra_moves);
	}

	public override void GameAction_Success(string playerId, string mapID, int level, int moves_remaining, int tier, int num_powerups_used, string missionId, int reshuffles, int triggerTiles, int freeFalls, int continue_offer, string dynamic_dif, float param_dynamic, int extra_moves)
	{
		Track("GameAction_Success", "playerId", playerId, "mapID", mapID, "level", level, "moves_remaining", moves_remaining, "tier", tier, "num_powerups_used", num_powerups_used, "missionId", missionId, "reshuffles", reshuffles, "triggerTiles", triggerTiles, "freeFalls", freeFalls, "continue_offer", continue_offer, "dynamic_dif", dynamic_dif, "param_dynamic", param_dynamic, "extra_moves", extra_moves);
	}

	public override void GameAction_SoftFail(string playerID, string mapID, int level, float percent_completed, int tier, int num_powerups_used, string missionId, int reshuffles, int triggerTiles, int freeFalls, int continue_offer, string dynamic_dif, float param_dynamic, int extra_moves)
	{
		Track("GameAction_SoftFail", "playerID", playerID, "mapID", mapID, "level", level, "percent_completed", percent_completed, "tier", tier, "num_powerups_used", num_powerups_used, "missionId", missionId, "reshuffles", reshuffles, "triggerTiles", triggerTiles, "freeFalls", freeFalls, "continue_offer", continue_offer, "dynamic_dif", dynamic_dif, "param_dynamic", param_dynamic, "extra_moves", extra_moves);
	}

	public override void GameAction_Abandon(string playerID, string mapID, int level, int moves_remaing, float percent_completed, int tier, int num_powerups_used, string missionId, int reshuffles, int triggerTiles, int freeFalls, int continue_offer, string dynamic_dif, float param_dynamic, int extra_moves)
	{
		// The record key is moves_remaing, spelled like the parameter, so it differs from the
		// moves_remaining key of Fail and Success.
		Track("GameAction_Abandon", "playerID", playerID, "mapID", mapID, "level", level, "moves_remaing", moves_remaing, "percent_completed", percent_completed, "tier", tier, "num_powerups_used", num_powerups_used, "missionId", missionId, "reshuffles", reshuffles, "triggerTiles", triggerTiles, "freeFalls", freeFalls, "continue_offer", continue_offer, "dynamic_dif", dynamic_dif, "param_dynamic", param_dynamic, "extra_moves", extra_moves);
	}

	/// <summary>
	/// The continue_offer value and extra_moves are sent as they stood when the power-up was used,
	/// not as level totals.
	/// </summary>
	public override void GameAction_UsePowerUp(string playerID, string mapID, string powerup_name, int level, float percent_completed, int tier, int continue_offer, string dynamic_dif, float param_dynamic, int extra_moves)
	{
		Track("GameAction_UsePowerUp", "playerID", playerID, "mapID", mapID, "powerup_name", powerup_name, "level", level, "percent_completed", percent_completed, "tier", tier, "continue_offer", continue_offer, "dynamic_dif", dynamic_dif, "param_dynamic", param_dynamic, "extra_moves", extra_moves);
	}

	public override void GameAction_ChargePowerUp(string playerID, string mapID, string powerup_name, int level, float percent_completed, int tier)
	{
		Track("GameAction_ChargePowerUp", "playerID", playerID, "mapID", mapID, "powerup_name", powerup_name, "level", level, "percent_completed", percent_completed, "tier", tier);
	}

	/// <summary>
	/// age arrives as text and is stored as a string, unlike the int level fields of other events.
	/// </summary>
	public override void GameAction_AgeGate_Passed(string playerID, string age)
	{
		Track("GameAction_AgeGate_Passed", "playerID", playerID, "age", age);
	}

	public override void GameAction_AgeGate_NoPassed(string playerID, string age)
	{
		Track("GameAction_AgeGate_NoPassed", "playerID", playerID, "age", age);
	}

	public override void GameAction_Notification(string playerID, string accepted)
	{
		Track("GameAction_Notification", "playerID", playerID, "accepted", accepted);
	}

	public override void GameAction_FTUE_Start(string playerID, string version)
	{
		Track("GameAction_FTUE_Start", "playerID", playerID, "version", version);
	}

	public override void GameAction_FTUE_Step(string playerID, string version, string wich_ftue, string stepNumber)
	{
		// stepNumber is a string, so it reaches the JSON as quoted text rather than a number.
		Track("GameAction_FTUE_Step", "playerID", playerID, "version", version, "wich_ftue", wich_ftue, "stepNumber", stepNumber);
	}

	public override void GameAction_FTUE_End(string playerID, string version)
	{
		Track("GameAction_FTUE_End", "playerID", playerID, "version", version);
	}

	public override void GameAction_Store_Visited(string playerID, string location_where_store_was_launched, string map_ID, int max_level)
	{
		Track("GameAction_Store_Visited", "playerID", playerID, "location_where_store_was_launched", location_where_store_was_launched, "map_ID", map_ID, "max_level", max_level);
	}

	public override void GameAction_Purchase_Restored(string playerID, string itemID)
	{
		Track("GameAction_Purchase_Restored", "playerID", playerID, "itemID", itemID);
	}

	public override void GameAction_Viral_Sent(string playerID, string sent_location, string sent_item, string otherSocialID, int level)
	{
		Track("GameAction_Viral_Sent", "playerID", playerID, "sent_location", sent_location, "sent_item", sent_item, "otherSocialID", otherSocialID, "level", level);
	}

	public override void GameAction_Viral_Received(string playerID, string sent_location, string sent_item, string otherSocialID, int level)
	{
		Track("GameAction_Viral_Received", "playerID", playerID, "sent_location", sent_location, "sent_item", sent_item, "otherSocialID", otherSocialID, "level", level);
	}

	public override void GameAction_Viral_Request(string playerID, string sent_location, string sent_item, string otherSocialID, int level)
	{
		Track("GameAction_Viral_Request", "playerID", playerID, "sent_location", sent_location, "sent_item", sent_item, "otherSocialID", otherSocialID, "level", level);
	}

	public override void GameAction_Mission_Assigned(string playerID, string mapID, int missionID, string characterName, string type, int maxLevel, int levelNumber)
	{
		Track("GameAction_Mission_Assigned", "playerID", playerID, "mapID", mapID, "missionID", missionID, "characterName", characterName, "type", type, "maxLevel", maxLevel, "levelNumber", levelNumber);
	}

	public override void GameAction_Mission_Progress(string playerID, string mapID, int missionID, string characterName, string type, int maxLevel, int levelNumber, float percentOfGoalCompleted)
	{
		Track("GameAction_Mission_Progress", "playerID", playerID, "mapID", mapID, "missionID", missionID, "characterName", characterName, "type", type, "maxLevel", maxLevel, "levelNumber", levelNumber, "percentOfGoalCompleted", percentOfGoalCompleted);
	}

	public override void GameAction_Mission_Complete(string playerID, string mapID, int missionID, string characterName, string type, int maxLevel, int levelNumber)
	{
		Track("GameAction_Mission_Complete", "playerID", playerID, "mapID", mapID, "missionID", missionID, "characterName", characterName, "type", type, "maxLevel", maxLevel, "levelNumber", levelNumber);
	}

	public override void GameAction_Mission_RewardCollect(string playerID, string mapID, int missionID, string characterName, string type, int maxLevel, int levelNumber)
	{
		Track("GameAction_Mission_RewardCollect", "playerID", playerID, "mapID", mapID, "missionID", missionID, "characterName", characterName, "type", type, "maxLevel", maxLevel, "levelNumber", levelNumber);
	}

	public override void GameAction_Character_LevelUp(string playerID, string mapID, int characterLevel, string characterName, int missionID, int maxLevel, int levelNumber)
	{
		Track("GameAction_Character_LevelUp", "playerID", playerID, "mapID", mapID, "characterLevel", characterLevel, "characterName", characterName, "missionID", missionID, "maxLevel", maxLevel, "levelNumber", levelNumber);
	}

	public override void GameAction_View_Dlc(string playerID, string dlcID)
	{
		Track("GameAction_View_Dlc", "playerID", playerID, "dlcID", dlcID);
	}

	public override void GameAction_Cancel_Dlc(string playerID, string dlcID)
	{
		Track("GameAction_Cancel_Dlc", "playerID", playerID, "dlcID", dlcID);
	}

	public override void GameAction_Initiate_Dlc(string playerID, string dlcID)
	{
		Track("GameAction_Initiate_Dlc", "playerID", playerID, "dlcID", dlcID);
	}

	public override void GameAction_Complete_Dlc(string playerID, string dlcID)
	{
		Track("GameAction_Complete_Dlc", "playerID", playerID, "dlcID", dlcID);
	}

	public override void GameAction_Fail_Dlc(string playerID, string dlcID, string failureReason)
	{
		Track("GameAction_Fail_Dlc", "playerID", playerID, "dlcID", dlcID, "failureReason", failureReason);
	}

	/// <summary>
	/// productPrice (double) and amount_paid (float) both go into the record. The receipt text is
	/// sent whole inside the batch body.
	/// </summary>
	public override void PaymentAction(string playerID, string map_ID, string location_bought, int tier, int quantity, string productId, string productName, double productPrice, string currency, float amount_paid, bool isConsumable, int level, string locale, string base64Receipt)
	{
		Track("PaymentAction", "playerID", playerID, "map_ID", map_ID, "location_bought", location_bought, "tier", tier, "quantity", quantity, "productId", productId, "productName", productName, "productPrice", productPrice, "currency", currency, "amount_paid", amount_paid, "isConsumable", isConsumable, "level", level, "locale", locale, "base64Receipt", base64Receipt);
	}

	public override void ReceiptValidation(string playerID, string itemId, string receiptId, int errorCode)
	{
		Track("ReceiptValidation", "playerID", playerID, "itemId", itemId, "receiptId", receiptId, "errorCode", errorCode);
	}

	public override void VirtualEconomy_UserPurchase(string item, string currency, int cost, int quantity)
	{
		Track("VirtualEconomy_UserPurchase", "item", item, "currency", currency, "cost", cost, "quantity", quantity);
	}

	public override void VirtualEconomy_CurrencyGiven(string givenCurrency, double amount, string reason)
	{
		// amount is a double, so any fraction is kept when it is written as a JSON number.
		Track("VirtualEconomy_CurrencyGiven", "givenCurrency", givenCurrency, "amount", amount, "reason", reason);
	}

	public override void VirtualEconomy_ItemPurchase(string item_name, int level, string location)
	{
		Track("VirtualEconomy_ItemPurchase", "item_name", item_name, "level", level, "location", location);
	}

	public override void VirtualEconomy_CurrencyPurchase(string playerID, string currencyName, int level, string location, int amount, string appStoreProductId, float coinsBalance, string appStoreCost, string appStoreCurrency, string appStoreId, string durability, string purchaseLocationContext, string mapId, int levelTier)
	{
		Track("VirtualEconomy_CurrencyPurchase", "playerID", playerID, "currencyName", currencyName, "level", level, "location", location, "amount", amount, "appStoreProductId", appStoreProductId, "coinsBalance", coinsBalance, "appStoreCost", appStoreCost, "appStoreCurrency", appStoreCurrency, "appStoreId", appStoreId, "durability", durability, "purchaseLocationContext", purchaseLocationContext, "mapId", mapId, "levelTier", levelTier);
	}

	public override void VirtualEconomy_CurrencyUsed(string playerID, string currencyName, int level, string location, int cost, string item_coin_used_for, string itemCategory, float coinsBalance, string durability, string purchaseLocationContext, string mapId, int levelTier)
	{
		Track("VirtualEconomy_CurrencyUsed", "playerID", playerID, "currencyName", currencyName, "level", level, "location", location, "cost", cost, "item_coin_used_for", item_coin_used_for, "itemCategory", itemCategory, "coinsBalance", coinsBalance, "durability", durability, "purchaseLocationContext", purchaseLocationContext, "mapId", mapId, "levelTier", levelTier);
	}

	public override void VirtualEconomy_CurrencyEarned(string playerID, string currencyName, int level, string location, int amount, float coinsBalance, string purchaseLocationContext, string mapId, int levelTier, string currencySource)
	{
		Track("VirtualEconomy_CurrencyEarned", "playerID", playerID, "currencyName", currencyName, "level", level, "location", location, "amount", amount, "coinsBalance", coinsBalance, "purchaseLocationContext", purchaseLocationContext, "mapId", mapId, "levelTier", levelTier, "currencySource", currencySource);
	}

	public override void VirtualEconomy_BoosterEarned(string playerID, string boosterName, int level, string location, int amount, string purchaseLocationContext, string mapId, int levelTier, string powerUpSource)
	{
		Track("VirtualEconomy_BoosterEarned", "playerID", playerID, "boosterName", boosterName, "level", level, "location", location, "amount", amount, "purchaseLocationContext", purchaseLocationContext, "mapId", mapId, "levelTier", levelTier, "powerUpSource", powerUpSource);
	}

	public override void PlayerInfo_SendPlayerInfo(string playerID, int powerUpBalance, int hardCurrencyBalance, int softCurrencyBalance, int level, string mapId)
	{
		Track("PlayerInfo_SendPlayerInfo", "playerID", playerID, "powerUpBalance", powerUpBalance, "hardCurrencyBalance", hardCurrencyBalance, "softCurrencyBalance", softCurrencyBalance, "level", level, "mapId", mapId);
	}

	/// <summary>
	/// These three take no arguments: each record holds only its name and time, so its JSON entry
	/// has just event and time.
	/// </summary>
	public override void SocialFunctions_NotificationLauchApp()
	{
		Track("SocialFunctions_NotificationLauchApp");
	}

	public override void SocialFunctions_SubscribeNotificationAccepted()
	{
		Track("SocialFunctions_SubscribeNotificationAccepted");
	}

	public override void SocialFunctions_SubscribeNotificationDenied()
	{
		Track("SocialFunctions_SubscribeNotificationDenied");
	}

	public override void AdAction_FreeGiftAvailable(string playerID, string placement, string action)
	{
		Track("AdAction_FreeGiftAvailable", "playerID", playerID, "placement", placement, "action", action);
	}

	public override void AdAction_RateUs(string playerID, string placement, string action)
	{
		Track("AdAction_RateUs", "playerID", playerID, "placement", placement, "action", action);
	}

	/// <summary>
	/// The control and variant values are ints and test is text; all three are stored as given.
	/// </summary>
	public override void TestImpression(string playerID, int control, string test, int variant, string description)
	{
		Track("TestImpression", "playerID", playerID, "control", control, "test", test, "variant", variant, "description", description);
	}

	/// <summary>
	/// Same keys as Session_End under the name UserData. The two records differ only in their event
	/// name.
	/// </summary>
	public override void UserData(int hardCoins_balance, int softCoins_balance, Dictionary<string, int> powerUps_balance, int maxLevel, int maxLevelTier, int overallTierTally, int consecutiveFailCount, bool facebookConnected, string planetName, bool notificationsNotPrompted, bool notificationsRejected, bool notificationsAccepted, int lastLevel)
	{
		Track("UserData", "hardCoins_balance", hardCoins_balance, "softCoins_balance", softCoins_balance, "powerUps_balance", powerUps_balance, "maxLevel", maxLevel, "maxLevelTier", maxLevelTier, "overallTierTally", overallTierTally, "consecutiveFailCount", consecutiveFailCount, "facebookConnected", facebookConnected, "planetName", planetName, "notificationsNotPrompted", notificationsNotPrompted, "notificationsRejected", notificationsRejected, "notificationsAccepted", notificationsAccepted, "lastLevel", lastLevel);
	}

	/// <summary>
	/// elapsed_time is an int passed in by the caller. This class does no timing of its own.
	/// </summary>
	public override void Timing_Step_Timing(string playerID, int elapsed_time, string map_ID, int player_level, int tier)
	{
		Track("Timing_Step_Timing", "playerID", playerID, "elapsed_time", elapsed_time, "map_ID", map_ID, "player_level", player_level, "tier", tier);
	}

	/// <summary>
	/// Page_View and Navigation_Action carry no player id, only the screen and button names they
	/// are given.
	/// </summary>
	public override void Page_View(string screen_name, string from_location)
	{
		Track("Page_View", "screen_name", screen_name, "from_location", from_location);
	}

	public override void Navigation_Action(string button_pressed, string from_location, string to_location)
	{
		Track("Navigation_Action", "button_pressed", button_pressed, "from_location", from_location, "to_location", to_location);
	}
	#endregion
}
