/*
 * Forwards the game's analytics calls to the Swrve SDK. Init builds a child GameObject that holds
 * a SwrveComponent and starts it with the production settings read from the blackboard. Most game
 * events are packed into key/value dictionaries and sent through SendEvent, which turns every
 * value into a string for SDK.NamedEvent. Player state goes through UserData and UserUpdate as
 * user properties, while purchases and currency grants call SDK.Iap, SDK.Purchase and
 * SDK.CurrencyGiven directly. Every path reads the SDK through the swrve field, so Init has to run
 * first; many payloads also repeat their values under the shared keys level, context, tier1, tier2
 * and tier3.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using ObnoNex.blackBoard;
using ElmeNex.Core.Utils;

public class AnalyticsSwrve : IAnalyticsEvents
{

	/// <summary>
	/// Set only by Init; it stays null until then, so SDK, Config and every sending method throw
	/// NullReferenceException if they are called before Init.
	/// </summary>
	protected SwrveComponent swrve;
	/// <summary>
	/// Name given to the GameObject that Init creates to host the SwrveComponent.
	/// </summary>
	protected const string goName = "Analytics_Swrve";

	/// <summary>
	/// Guards Init so that calling it again does not create a second GameObject and SDK instance.
	/// base.Init still runs on every call.
	/// </summary>
	bool initialized = false;

    public SwrveSDK SDK
    {
        get
        {
            // Goes through the component on every access, so it reflects whatever SDK instance
            // swrve.Init set up.
            return swrve.SDK;
        }
    }
	protected SwrveUnity.SwrveConfig Config
	{
		get
		{
			return swrve.Config;
		}
	}

    /// <summary>
    /// The order matters: base.Init runs first, then manager.transform is read to parent the new
    /// object, and the SDK is configured only after swrve.Init, because GlobalCustomButtonListener
    /// is set on the instance that Init creates.
    /// </summary>
    public override void Init(AnalyticsManager _manager)
    {
        base.Init(_manager);

        if (!initialized)
        {
            GameObject goSwrve = new GameObject(goName);
            // Parenting under the manager means that destroying the manager's GameObject also
            // destroys the Swrve host.
            goSwrve.transform.parent = manager.transform;

            swrve = goSwrve.AddComponent<SwrveComponent>();
            // Switched off before the explicit swrve.Init call below, so startup is driven by that
            // call and the blackboard values rather than by the component's own Start.
            swrve.InitialiseOnStart = false;

            // Limits SDK logging to errors. The yellow Debug.Log lines in this class are
            // controlled separately by logEvents.
            SwrveLog.Level = SwrveLog.LogLevel.Error;

			AnalyticsSwrveConfig swrveConfig = Singleton<BlackBoard>.Instance.Swrve;
			
			string key = string.Empty;
			int gameId = -1;
			SwrveUnity.SwrveConfig platformConfig;
			bool force_dev = PlayerPrefs.GetInt("FORCE_DEV", 0) == 1 ? true : false;
			
			// The production key, game id and platform config are the values passed to swrve.Init.
			key = swrveConfig.production_apiKey;
			gameId = swrveConfig.production_gameId;
			platformConfig = swrveConfig.production_platformConfig;
		
			swrve.Init(gameId, key, platformConfig);
			
			// Registered after swrve.Init because SDK reads the instance that Init sets up.
			SDK.GlobalCustomButtonListener = new ObnoNex.Campaigns.DeepLinkListener();

            // Set only after every setup step has finished. If one of them throws, the flag stays
            // false and the next Init call tries again.
            initialized = true;
            
        }
    }

    /// <summary>
    /// Reads straight from the SDK, so it needs Init to have run.
    /// </summary>
    public string GetUserId()
    {
        return SDK.UserId;
    }

	/// <summary>
	/// Sent as a user property through UserUpdate rather than as a named event, under the key
	/// swrve.referrer_id.
	/// </summary>
	public void UserAdcquisition(string referrerId)
    {
		Dictionary<string, object> dict = new Dictionary<string,object>();
        dict["swrve.referrer_id"] = referrerId;
		UserUpdate(dict);
    }

    /// <summary>
    /// The start and end of a session both take the same snapshot of player state through UserData.
    /// Neither method sends its own named event.
    /// </summary>
    public override void Session_Start(string playerId, int hardCoins_balance, int softCoins_balance, Dictionary<string, int> powerUps_balance, int maxLevel, int maxLevelTier, int overallTierTally, int consecutiveFailCount, bool facebookConnected, string planetName, bool notificationsNotPrompted, bool notificationsRejected, bool notificationsAccepted, int lastLevel)
    {
        UserData(hardCoins_balance, softCoins_balance, powerUps_balance, maxLevel, maxLevelTier, overallTierTally, consecutiveFailCount, facebookConnected, planetName, notificationsNotPrompted, notificationsRejected, notificationsAccepted, lastLevel);
    }

    public override void Session_End(int hardCoins_balance, int softCoins_balance, Dictionary<string, int> powerUps_balance, int maxLevel, int maxLevelTier, int overallTierTally, int consecutiveFailCount, bool facebookConnected, string planetName, bool notificationsNotPrompted, bool notificationsRejected, bool notificationsAccepted, int lastLevel)
    {
      UserData(hardCoins_balance, softCoins_balance, powerUps_balance, maxLevel, maxLevelTier, overallTierTally, consecutiveFailCount, facebookConnected, planetName, notificationsNotPrompted, notificationsRejected, notificationsAccepted, lastLevel);
    }

    /// <summary>
    /// tier2 joins tier and missionId with a pipe. For example, tier 2 and mission "m5" give
    /// "2|m5". level repeats level_number and context repeats mapID, so the shared tier keys sit
    /// next to the specific ones.
    /// </summary>
    public override void GameAction_Start(string playerId, string mapID, int level, int tier, int num_powerups_used, string missionId, int continueOffer)
    {
		Dictionary<string, object> dict = new Dictionary<string,object>();
		dict["map_ID"] = mapID;
		dict["level_number"] = level;
		dict["level_tier"] = tier;
		dict["mission_ID"] = missionId;
		dict["level"] = level;
		dict["context"] = mapID;
		dict["tier1"] = "start";
		dict["tier2"] = string.Format("{0}|{1}", tier.ToString(), missionId);
        dict["continue_offer"] = continueOffer;
		// SendEvent turns every value, including the ints, into strings before it calls the SDK.
		SendEvent("action.start", dict);
    }

	public override void GameAction_Fail(string playerID, string mapID, int level, int moves_remaining, float percent_completed, int tier, int num_powerups_used, string missionId, int reshuffles, int triggerTiles, int freeFalls, int continueOffer, string dynamicDif, float paramDynamic, int extraMoves)
    {

		// The rounded percentage is computed once and reused in tier2. For example, 0.437 becomes
		// 40, so tier 2 and mission "m5" give tier2 "2|m5|40".
		string percent_completed_fmt = GetPercentCompletedFormated(percent_completed).ToString();
		
		Dictionary<string, object> dict = new Dictionary<string,object>();
    	dict["map_ID"] = mapID;
		dict["level_number"] = level;
	    dict["moves_remaining"] = moves_remaining;
        dict["level_tier"] = tier;
        dict["number_powerups_used"] = num_powerups_used;
		dict["mission_ID"] = missionId;
		dict["level"] = level;
		dict["context"] = mapID;
		dict["tier1"] = "fail";
		// The third segment is the rounded completion percentage, whereas Success puts
		// moves_remaining in that position.
		dict["tier2"] = string.Format("{0}|{1}|{2}", tier.ToString(), missionId, percent_completed_fmt);
        dict["reshuffle"] = reshuffles;
        dict["triggertile"] = triggerTiles;
        dict["freefall"] = freeFalls;
        dict["continue_offer"] = continueOffer;
        dict["dinamic_diff"] = dynamicDif;
        dict["param_dinamic"] = paramDynamic;
        dict["extra_moves"] = extraMoves;
        SendEvent("action.fail", dict);

    }

	public override void GameAction_Success(string playerID, string mapID, int level, int moves_remaining, int tier, int num_powerups_used, string missionId, int reshuffles, int triggerTiles, int freeFalls, int continueOffer, string dynamicDif, float paramDynamic, int extraMoves)
    {

		Dictionary<string, object> dict = new Dictionary<string,object>();
    	dict["map_ID"] = mapID;
		dict["level_number"] = level;
	    dict["moves_remaining"] = moves_remaining;
        dict["level_tier"] = tier;
        dict["number_powerups_used"] = num_powerups_used;
		dict["mission_ID"] = missionId;
		dict["level"] = level;
		dict["context"] = mapID;
		dict["tier1"] = "success";
		// The third segment here is moves_remaining. For example, tier 1, mission "m2" and 7 moves
		// give "1|m2|7".
		dict["tier2"] = string.Format("{0}|{1}|{2}", tier.ToString(), missionId, moves_remaining.ToString());
        dict["reshuffle"] = reshuffles;
        dict["triggertile"] = triggerTiles;
        dict["freefall"] = freeFalls;
        dict["continue_offer"] = continueOffer;
        dict["dinamic_diff"] = dynamicDif;
        dict["param_dinamic"] = paramDynamic;
        dict["extra_moves"] = extraMoves;
        SendEvent("action.success", dict);

    }

	public override void GameAction_SoftFail(string playerID, string mapID, int level, float percent_completed, int tier, int num_powerups_used, string missionId, int reshuffles, int triggerTiles, int freeFalls, int continueOffer, string dynamicDif, float paramDynamic, int extraMoves)
    {

		// The same rounded value goes into percent_main_goal_complete as a string and into the
		// third segment of tier2.
		string percent_completed_fmt = GetPercentCompletedFormated(percent_completed).ToString();
		
		Dictionary<string, object> dict = new Dictionary<string,object>();
    	dict["map_ID"] = mapID;
		dict["level_number"] = level;
		dict["percent_main_goal_complete"] = percent_completed_fmt;
        dict["level_tier"] = tier;
        dict["mission_ID"] = missionId;
		dict["level"] = level;
		dict["context"] = mapID;
		dict["tier1"] = "soft_fail";
		dict["tier2"] = string.Format("{0}|{1}|{2}", tier.ToString(), missionId, percent_completed_fmt);
        dict["reshuffle"] = reshuffles;
        dict["triggertile"] = triggerTiles;
        dict["freefall"] = freeFalls;
        dict["continue_offer"] = continueOffer;
        dict["dinamic_diff"] = dynamicDif;
        dict["param_dinamic"] = paramDynamic;
        dict["extra_moves"] = extraMoves;
        SendEvent("action.soft_fail", dict);

    }

	public override void GameAction_Abandon(string playerID, string mapID, int level, int moves_remaing, float percent_completed, int tier, int num_powerups_used, string missionId, int reshuffles, int triggerTiles, int freeFalls, int continueOffer, string dynamicDif, float paramDynamic, int extraMoves)
    {
		// Built the same way as SoftFail but sent as action.abandon, with tier1 set to "abandon".
		string percent_completed_fmt = GetPercentCompletedFormated(percent_completed).ToString();
		
		Dictionary<string, object> dict = new Dictionary<string,object>();
    	dict["map_ID"] = mapID;
		dict["level_number"] = level;
		dict["percent_main_goal_complete"] = percent_completed_fmt;
        dict["level_tier"] = tier;
        dict["num_powerups_used"] = num_powerups_used;
        dict["mission_ID"] = missionId;
		dict["level"] = level;
		dict["context"] = mapID;
		dict["tier1"] = "abandon";
		dict["tier2"] = string.Format("{0}|{1}|{2}", tier.ToString(), missionId, percent_completed_fmt);
        dict["reshuffle"] = reshuffles;
        dict["triggertile"] = triggerTiles;
        dict["freefall"] = freeFalls;
        dict["continue_offer"] = continueOffer;
        dict["dinamic_diff"] = dynamicDif;
        dict["param_dinamic"] = paramDynamic;
        dict["extra_moves"] = extraMoves;
        SendEvent("action.abandon", dict);

    }

	public override void GameAction_UsePowerUp(string playerID, string mapID, string powerup_name, int level, float percent_completed, int tier, int continueOffer, string dynamicDif, float paramDynamic, int extraMoves)
	{
		Dictionary<string, object> dict = new Dictionary<string,object>();
    	dict["map_ID"] = mapID;
		dict["level_number"] = level;
		// The rounded percentage is stored as a string, so a fraction of 0.25 goes out as "20",
		// because Mathf.RoundToInt rounds 2.5 to the even integer.
		dict["percent_main_goal_complete"] = GetPercentCompletedFormated(percent_completed).ToString();
        dict["level_tier"] = tier;
        dict["power_up_name"] = powerup_name;
		dict["level"] = level;
		dict["context"] = mapID;
		dict["tier1"] = "use_powerup";
        // tier2 pairs tier with the power-up name. For example, tier 3 and "Bomb" give "3|Bomb".
        dict["tier2"] = string.Format("{0}|{1}", tier.ToString(), powerup_name);
        dict["continue_offer"] = continueOffer;
        dict["dinamic_diff"] = dynamicDif;
        dict["param_dinamic"] = paramDynamic;
        dict["extra_moves"] = extraMoves;
        SendEvent("action.use_powerup", dict);
    }

    /// <summary>
    /// The data sits in the event name rather than in tier keys. This payload uses the key tier,
    /// not level_tier.
    /// </summary>
    public override void GameAction_ChargePowerUp(string playerID, string mapID, string powerup_name, int level, float percent_completed, int tier)
    {
        Dictionary<string, object> dict = new Dictionary<string,object>();
	   	dict["level_number"] = level;
		dict["percent_main_goal_complete"] = GetPercentCompletedFormated(percent_completed).ToString();
        dict["tier"] = tier;
        // Both parts are lowercased. For example, mapID "Map_A" and power-up "Bomb" give
        // "game.map_a.bomb.earned". A null mapID or powerup_name makes ToLower throw.
        SendEvent(string.Format("game.{0}.{1}.earned", mapID.ToLower(), powerup_name.ToLower()), dict);
    }

    public override void GameAction_AgeGate_Passed(string playerID, string age)
    {

        // Sent with a null dictionary, so SendEvent passes null to NamedEvent and the age argument
        // is not included.
        SendEvent("agegate.pass", null);
    }

	public override void GameAction_AgeGate_NoPassed(string playerID, string age)
    {

        // Like the pass case, it carries no payload, only the event name.
        SendEvent("agegate.nopass", null);
    }

	public override void GameAction_Notification(string playerID, string accepted)
    {

    }

    /// <summary>
    /// FTUE start, each step and end all share the funnel.ftue prefix, and each carries the
    /// version.
    /// </summary>
    public override void GameAction_FTUE_Start(string playerID, string version)
    {
        Dictionary<string, object> dict = new Dictionary<string,object>();
		dict["version"] = version;
		SendEvent("funnel.ftue.start", dict);
    }

    public override void GameAction_FTUE_Step(string playerID, string version, string wich_ftue, string stepNumber)
    {
        Dictionary<string, object> dict = new Dictionary<string,object>();
		dict["version"] = version;
		dict["type"] = "ftue";
        dict["step_number"] = stepNumber;
        dict["step_name"] = wich_ftue;
        // The step number and name go into the event name. For example, stepNumber "3" and
        // wich_ftue "intro" give "funnel.ftue.3_intro". They are also sent as step_number and
        // step_name.
        SendEvent(string.Format("funnel.ftue.{0}_{1}", stepNumber, wich_ftue), dict);
    }

    public override void GameAction_FTUE_End(string playerID, string version)
    {
        Dictionary<string, object> dict = new Dictionary<string,object>();
		dict["version"] = version;
		SendEvent("funnel.ftue.end", dict);

    }

	/// <summary>
	/// max_level is sent twice, as max_level and as level, and tier1 repeats the launch location.
	/// </summary>
	public override void GameAction_Store_Visited(string playerID, string location_where_store_was_launched, string map_ID, int max_level)
    {
        Dictionary<string, object> dict = new Dictionary<string,object>();
		dict["location_where_store_was_launched"] = location_where_store_was_launched;
		dict["map_ID"] = map_ID;
		dict["max_level"] = max_level;
        dict["level"] = max_level;
        dict["context"] = map_ID;
        dict["tier1"] = location_where_store_was_launched;
		// All store launches share one event name. The launch location in tier1 tells them apart.
		SendEvent("action.store_launch", dict);
    }

	public override void GameAction_Purchase_Restored(string playerID, string itemID)
    {
    }

	public override void GameAction_Viral_Sent(string playerID, string sent_location, string sent_item, string otherSocialID, int level)
    {
    }

	public override void GameAction_Viral_Received(string playerID, string sent_location, string sent_item, string otherSocialID, int level)
    {
    }

	public override void GameAction_Viral_Request(string playerID, string sent_location, string sent_item, string otherSocialID, int level)
    {

    }

	/// <summary>
	/// The mission events all use the same layout: tier2 is "character|missionID|levelNumber" and
	/// tier3 is the mission type. For example, "Ana", 12 and 30 give "Ana|12|30". level carries
	/// maxLevel, not levelNumber.
	/// </summary>
	public override void GameAction_Mission_Assigned(string playerID, string mapID, int missionID, string characterName, string type, int maxLevel, int levelNumber)
    {
        Dictionary<string, object> dict = new Dictionary<string,object>();
        dict["map_ID"] = mapID;
        dict["mission_ID"] = missionID;
		dict["character_name"] = characterName;
		dict["type"] = type;
		dict["level_number"] = levelNumber;
		dict["level"] = maxLevel;
		dict["context"] = mapID;
		dict["tier1"] = "mission_assigned";
		// missionID and levelNumber are converted explicitly here. In the other keys the boxed
		// ints are converted later by SendEvent.
		dict["tier2"] = string.Format("{0}|{1}|{2}", characterName, missionID.ToString(), levelNumber.ToString());
        dict["tier3"] = type;
        SendEvent("action.mission_assigned", dict);
    }

	/// <summary>
	/// Same layout as Mission_Assigned, plus percent_of_goal_completed, which is rounded to a
	/// multiple of ten by GetPercentCompletedFormated.
	/// </summary>
	public override void GameAction_Mission_Progress(string playerID, string mapID, int missionID, string characterName, string type, int maxLevel, int levelNumber, float percentOfGoalCompleted)
    {
        Dictionary<string, object> dict = new Dictionary<string, object>();
        dict["map_ID"] = mapID;
        dict["mission_ID"] = missionID;
        dict["character_name"] = characterName;
        dict["type"] = type;
        dict["level_number"] = levelNumber;
        dict["percent_of_goal_completed"] = GetPercentCompletedFormated(percentOfGoalCompleted).ToString();
		dict["level"] = maxLevel;
		dict["context"] = mapID;
		dict["tier1"] = "mission_progress";
		dict["tier2"] = string.Format("{0}|{1}|{2}", characterName, missionID.ToString(), levelNumber.ToString());
        dict["tier3"] = type;
        SendEvent("action.mission_progress", dict);
    }

    /// <summary>
    /// Same layout as Mission_Assigned, sent with tier1 "mission_complete".
    /// </summary>
    public override void GameAction_Mission_Complete(string playerID, string mapID, int missionID, string characterName, string type, int maxLevel, int levelNumber)
    {
        Dictionary<string, object> dict = new Dictionary<string, object>();
        dict["map_ID"] = mapID;
        dict["mission_ID"] = missionID;
        dict["character_name"] = characterName;
        dict["type"] = type;
        dict["level_number"] = levelNumber;
		dict["level"] = maxLevel;
		dict["context"] = mapID;
		dict["tier1"] = "mission_complete";
		dict["tier2"] = string.Format("{0}|{1}|{2}", characterName, missionID.ToString(), levelNumber.ToString());
        dict["tier3"] = type;
        SendEvent("action.mission_complete", dict);
    }

    /// <summary>
    /// Same layout as Mission_Assigned, sent with tier1 "mission_reward_collect".
    /// </summary>
    public override void GameAction_Mission_RewardCollect(string playerID, string mapID, int missionID, string characterName, string type, int maxLevel, int levelNumber)
    {
        Dictionary<string, object> dict = new Dictionary<string, object>();
        dict["map_ID"] = mapID;
        dict["mission_ID"] = missionID;
        dict["character_name"] = characterName;
        dict["type"] = type;
        dict["level_number"] = levelNumber;
		dict["level"] = maxLevel;
		dict["context"] = mapID;
		dict["tier1"] = "mission_reward_collect";
		dict["tier2"] = string.Format("{0}|{1}|{2}", characterName, missionID.ToString(), levelNumber.ToString());
        dict["tier3"] = type;
        SendEvent("action.mission_reward_collect", dict);
    }

    /// <summary>
    /// tier2 uses the same "character|missionID|levelNumber" layout as the mission events. This
    /// event has no tier3.
    /// </summary>
    public override void GameAction_Character_LevelUp(string playerID, string mapID, int characterLevel, string characterName, int missionID, int maxLevel, int levelNumber)
    {
        Dictionary<string, object> dict = new Dictionary<string, object>();
        dict["map_ID"] = mapID;
        dict["level_number"] = characterLevel.ToString();
        dict["character_name"] = characterName;
        dict["level_number"] = levelNumber;
		dict["level"] = maxLevel;
		dict["context"] = mapID;
		dict["tier1"] = "character_level_up";
		dict["tier2"] = string.Format("{0}|{1}|{2}", characterName, missionID.ToString(), levelNumber.ToString());
        SendEvent("action.character_level_up", dict);
    }

	/// <summary>
	/// The five DLC methods all send the same event name, action.dlc. They differ only in the
	/// action and tier1 values, which always match each other.
	/// </summary>
	public override void GameAction_View_Dlc(string playerID, string dlcID)
	{
		Dictionary<string, object> dict = new Dictionary<string, object>();
		dict["action"] = "view";
		dict["dlc_id"] = dlcID;
		dict["context"] = dlcID;
		dict["tier1"] = "view";
		SendEvent("action.dlc", dict);
	}

	public override void GameAction_Cancel_Dlc(string playerID, string dlcID)
	{
		Dictionary<string, object> dict = new Dictionary<string, object>();
		dict["action"] = "cancel";
		dict["dlc_id"] = dlcID;
		dict["context"] = dlcID;
		dict["tier1"] = "cancel";
		SendEvent("action.dlc", dict);
	}

	public override void GameAction_Initiate_Dlc(string playerID, string dlcID)
	{
		Dictionary<string, object> dict = new Dictionary<string, object>();
		dict["action"] = "initiate";
		dict["dlc_id"] = dlcID;
		dict["context"] = dlcID;
		dict["tier1"] = "initiate";
		SendEvent("action.dlc", dict);
	}

	public override void GameAction_Complete_Dlc(string playerID, string dlcID)
	{
		Dictionary<string, object> dict = new Dictionary<string, object>();
		dict["action"] = "complete";
		dict["dlc_id"] = dlcID;
		dict["context"] = dlcID;
		dict["tier1"] = "complete";
		SendEvent("action.dlc", dict);
	}

	/// <summary>
	/// The only DLC event that adds a field: failure_reason carries the caller's text.
	/// </summary>
	public override void GameAction_Fail_Dlc(string playerID, string dlcID, string failureReason)
	{
        Dictionary<string, object> dict = new Dictionary<string, object>();
        dict["action"] = "fail";
        dict["dlc_id"] = dlcID;
		dict["failure_reason"] = failureReason;
		dict["context"] = dlcID;
		dict["tier1"] = "fail";
        SendEvent("action.dlc", dict);
	}

    /// <summary>
    /// Real-money purchases skip SendEvent and go to SDK.Iap.
    /// </summary>
    public override void PaymentAction(string playerID, string map_ID, string location_bought, int tier,
	                                   int quantity, string productId, string productName, double productPrice,
	                                   string currency, float amount_paid, bool isConsumable, int level, string locale, string base64Receipt)
	{
		if(logEvents)
		{
		// This log line is written only when logEvents is set.
		Debug.Log("<color=yellow>[Analytics SWRVE] SDK.Iap: playerID = " + playerID +
			". map_ID = " + map_ID + ". location_bought = " + location_bought + ". tier = " + tier +
			". quantity = " + quantity + ". productId = " + productId + ". productName = " + productName +
			". productPrice = " + productPrice + ". currency = " + currency + ". amount_paid = " + amount_paid +
		  	". isConsumable = " + isConsumable + ". level = " + level + ". locale = " + locale + "</color>");
		}

		// Only quantity, productId, productPrice and currency reach SDK.Iap. The other parameters
		// appear only in the debug log above.
		SDK.Iap(quantity, productId, productPrice, currency);
    }

    public override void ReceiptValidation(string playerID, string itemId, string receiptId, int errorCode)
    {
    }

    /// <summary>
    /// Sent under the fixed name timing, with context mirroring map_ID.
    /// </summary>
    public override void Timing_Step_Timing(string playerID, int elapsed_time, string map_ID, int player_level, int tier)
    {
        Dictionary<string, object> dict = new Dictionary<string, object>();
        dict["elapsed_time"] = elapsed_time;
        dict["map_ID"] = map_ID;
        dict["player_level"] = player_level;
        dict["level_tier"] = tier;
		dict["context"] = map_ID;
		dict["step_number"] = "player_level";
		dict["step_name"] = tier;
        SendEvent("timing", dict);
    }

    /// <summary>
    /// The screen name is put into the event name, so each screen gets its own event. For example,
    /// "shop" gives "action.page_view.shop". It is also sent as screen_name and context.
    /// </summary>
    public override void Page_View(string screen_name, string from_location)
    {
        Dictionary<string, object> dict = new Dictionary<string, object>();
        dict["screen_name"] = screen_name;
        dict["from_location"] = from_location;
		dict["context"] = screen_name;
		dict["tier1"] = from_location;
        // A null screen_name formats as an empty segment, giving "action.page_view.".
        SendEvent(string.Format("action.page_view.{0}", screen_name), dict);
    }

	public override void Navigation_Action(string button_pressed, string from_location, string to_location)
    {
    }

    /// <summary>
    /// placement and action are passed through unchanged. Only the event name tells this event
    /// apart from AdAction_RateUs.
    /// </summary>
    public override void AdAction_FreeGiftAvailable(string playerID, string placement, string action)
    {
        Dictionary<string, object> dict = new Dictionary<string, object>();
        dict["placement"] = placement;
        dict["action"] = action;
        SendEvent("ad_action.free_gift_available", dict);
    }

    public override void AdAction_RateUs(string playerID, string placement, string action)
    {
        Dictionary<string, object> dict = new Dictionary<string, object>();
        dict["placement"] = placement;
        dict["action"] = action;
        SendEvent("ad_action.rate_us", dict);
    }

    public override void SocialFunctions_NotificationLauchApp()
    {
        // The three notification events below send a name only, with a null payload.
        SendEvent("local_notification.launch_app", null);
    }

	public override void SocialFunctions_SubscribeNotificationAccepted()
    {
        SendEvent("subscribe_notification.accept", null);
    }

	public override void SocialFunctions_SubscribeNotificationDenied()
    {
        SendEvent("subscribe_notification.deny", null);
    }

	/// <summary>
	/// Goes to the SDK's own purchase call instead of a named event. The log line is written only
	/// when logEvents is set.
	/// </summary>
	public override void VirtualEconomy_UserPurchase(string item, string currency, int cost, int quantity)
    {

		if(logEvents)
		{
        Debug.Log("<color=yellow>[Analytics SWRVE] SDK.Purchase: item = " + item + ". currency = " + currency +
           	". cost = " + cost + ". quantity = " + quantity + "</color>");

		}

		SDK.Purchase(item, currency, cost, quantity);
    }

	/// <summary>
	/// Only the currency and amount go to the SDK. reason appears only in the debug log.
	/// </summary>
	public override void VirtualEconomy_CurrencyGiven(string givenCurrency, double amount, string reason)
    {
	   	if(logEvents)
		{
		Debug.Log("<color=yellow>[Analytics SWRVE] SDK.CurrencyGiven: givenCurrency = " + givenCurrency + ". amount = " +
           	amount + ". reason = " + reason + "</color>");
		}

        SDK.CurrencyGiven(givenCurrency, amount);
    }

    /// <summary>
    /// The item name is lowercased into the event name. For example, "Hammer" gives
    /// "item_purchase.hammer".
    /// </summary>
    public override void VirtualEconomy_ItemPurchase(string item_name, int level, string location)
    {
        Dictionary<string, object> dict = new Dictionary<string, object>();
        dict["level"] = level;
        dict["location"] = location;
        SendEvent(string.Format("item_purchase.{0}", item_name.ToLower()), dict);
    }

	/// <summary>
	/// The values are turned into strings here before SendEvent does the same again. The name
	/// iap_custom keeps this event separate from the SDK.Iap call in PaymentAction.
	/// </summary>
	public override void VirtualEconomy_CurrencyPurchase(string playerID, string currencyName, int level, string location, int amount, string appStoreProductId, float coinsBalance, string appStoreCost, string appStoreCurrency, string appStoreId, string durability, string purchaseLocationContext, string mapId, int levelTier)
    {
        Dictionary<string, object> dict = new Dictionary<string, object>();
        dict["product_id"] = appStoreProductId;
        dict["cost"] = appStoreCost.ToString();
        dict["quantity"] = amount.ToString();
        dict["local_currency"] = appStoreCurrency;
        dict["app_store"] = appStoreId;
        dict["durability"] = durability;
        dict["level"] = level.ToString();
        dict["context"] = purchaseLocationContext;
        dict["type"] = mapId;
        dict["subtype"] = levelTier.ToString();

        SendEvent("iap_custom", dict);
    }

	public override void VirtualEconomy_CurrencyUsed(string playerID, string currencyName, int level, string location, int cost, string item_coin_used_for, string itemCategory, float coinsBalance, string durability, string purchaseLocationContext, string mapId, int levelTier)
    {
        Dictionary<string, object> dict = new Dictionary<string, object>();
        dict["item"] = item_coin_used_for;
        dict["cost"] = cost.ToString();
        // Each use of currency is reported as a single unit, so quantity is fixed at "1".
        dict["quantity"] = "1";
        dict["currency"] = currencyName;
        dict["durability"] = durability;
        dict["level"] = level;
        dict["context"] = purchaseLocationContext;
        dict["type"] = mapId;
        dict["subtype"] = levelTier.ToString();
        SendEvent("purchase_custom", dict);
    }

	/// <summary>
	/// context joins the purchase context and the source with an underscore. For example, "shop"
	/// and "reward" give "shop_reward".
	/// </summary>
	public override void VirtualEconomy_CurrencyEarned(string playerID, string currencyName, int level, string location, int amount, float coinsBalance, string purchaseLocationContext, string mapId, int levelTier, string currencySource)
    {

        Dictionary<string, object> dict = new Dictionary<string, object>();
        dict["givenCurrency"] = currencyName;
        dict["givenAmount"] = amount.ToString();
        dict["level"] = level;
        dict["context"] = string.Format("{0}_{1}", purchaseLocationContext, currencySource);
        dict["type"] = mapId;
        dict["subtype"] = levelTier.ToString();

        SendEvent("currency_given_custom", dict);
    }

	/// <summary>
	/// Built the same way as CurrencyEarned but under givenBooster and the event name
	/// booster_given.
	/// </summary>
	public override void VirtualEconomy_BoosterEarned(string playerID, string boosterName, int level, string location, int amount, string purchaseLocationContext, string mapId, int levelTier, string currencySource)
    {

        Dictionary<string, object> dict = new Dictionary<string, object>();
        dict["givenBooster"] = boosterName;
        dict["givenAmount"] = amount.ToString();
        dict["level"] = level;
        dict["context"] = string.Format("{0}_{1}", purchaseLocationContext, currencySource);
        dict["type"] = mapId;
        dict["subtype"] = levelTier.ToString();

        SendEvent("booster_given", dict);
    }

    public override void PlayerInfo_SendPlayerInfo(string playerID, int powerUpBalance, int hardCurrencyBalance, int softCurrencyBalance, int level, string mapId)
    {
    }


	/// <summary>
	/// Unlike the other named events, this payload includes the player id, under player_id.
	/// </summary>
	public override void TestImpression(string playerID, int control, string test, int variant, string description)
    {

        Dictionary<string, object> dict = new Dictionary<string, object>();
        dict["control"] = control;
        dict["test"] = test;
        dict["variant"] = variant;
        dict["message"] = description;
        dict["player_id"] = playerID;

        SendEvent("test_impression", dict);
    }

	/// <summary>
	/// Builds a single user-property update from the player snapshot. A null powerUps_balance makes
	/// the foreach throw before anything is sent.
	/// </summary>
	public override void UserData(int hardCoins_balance, int softCoins_balance, Dictionary<string, int> powerUps_balance, int maxLevel, int maxLevelTier, int overallTierTally, int consecutiveFailCount, bool facebookConnected, string planetName, bool notificationsNotPrompted, bool notificationsRejected, bool notificationsAccepted, int lastLevel)
    {
        Dictionary<string, object> dict = new Dictionary<string, object>();
        // The gem and disc balances are sent twice: here and again below under the monetization
        // prefix.
        dict["gems_balance"] = hardCoins_balance;
        dict["disc_balance"] = softCoins_balance;
		//Do the same as PlayerInfo but in the same user update
		string balanceKey;
		// Each power-up adds two keys with the same count. For example, {"hammer": 3} gives
		// hammer_balance=3 and consumable.hammer_balance=3. A power-up named "gems" would replace
		// the gems_balance value set above, because the loop runs after it.
		foreach (KeyValuePair<string, int> entry in powerUps_balance)
		{
			balanceKey = entry.Key + "_balance";
			dict[balanceKey] = entry.Value;//send one
			dict["consumable." + entry.Key + "_balance"] = entry.Value;//send to the one when this method was called
		}

        dict["max_level"] = maxLevel;
        dict["max_level_tier"] = maxLevelTier;
        dict["overall_tier_tally"] = overallTierTally;
        dict["consecutive_fail_count"] = consecutiveFailCount;
        dict["facebook_connected"] = facebookConnected;
        dict["planet_name"] = planetName;
        dict["notifications_not_prompted"] = notificationsNotPrompted;
        dict["notifications_rejected"] = notificationsRejected;
        dict["notifications_accepted"] = notificationsAccepted;
       	dict["last_level"] = lastLevel;
		// level repeats last_level, matching the shared level key used by the events.
		dict["level"] = lastLevel;

        // USER PROPERTIES
        dict["monetization.gems_balance"] = hardCoins_balance;
		dict["monetization.disc_balance"] = softCoins_balance;

        // SEND DATA IN USER UPDATE
		UserUpdate(dict);
    }

	void ConfigurePushNotifications()
    {
    }
    
	/// <summary>
	/// Shared sending path for every named event. A null dict sends the name with a null payload,
	/// because the is-check is false for null.
	/// </summary>
	void SendEvent(string eventName, Dictionary <string, object> dict)
	{
        if (logEvents)
		{
			string data = string.Empty;
                        
			if(dict is Dictionary<string, object>)
				data = string.Join("; ", dict.Select(x => x.Key + "=" + x.Value).ToArray());
			
			Debug.Log("<color=yellow>[Analytics SWRVE] Event: " + eventName + " - " + data + "</color>");
		}
        
        Dictionary<string, string> newDict = null;
        
        if(dict is Dictionary <string, object>)
        {
            // Every value goes through ToString, so a null value inside the dictionary throws
            // NullReferenceException before the SDK is called.
            newDict = dict.ToDictionary(k => k.Key, k => k.Value.ToString());
        }
        SDK.NamedEvent(eventName, newDict);		
	}
    
    /// <summary>
    /// Unlike SendEvent, this method has no null check. A null dict throws at the Select on the
    /// next line.
    /// </summary>
    void UserUpdate(Dictionary<string, object> dict)
    {
		// Built even when logEvents is off, because it comes before the check.
		string data = string.Join("; ", dict.Select(x => x.Key + "=" + x.Value).ToArray());

        if (logEvents)
		{
			Debug.Log("<color=yellow>[Analytics SWRVE] UserUpdate: " + data + "</color>");
		}
        
        // Values are turned into strings just as SendEvent does, so null values throw here too.
        SDK.UserUpdate(dict.ToDictionary(k => k.Key, k => k.Value.ToString()));
    }

	/// <summary>
	/// Rounds a completion fraction to the nearest tenth and returns it as a whole percentage. For
	/// example, 0.437 gives 4.37, which rounds to 4, so the result is 40. Halfway cases go to the
	/// even integer, so 0.25 gives 20. An input already on a 0–100 scale, such as 43.7, gives 4370.
	/// </summary>
	int GetPercentCompletedFormated(float objectiveCompleted)
	{
		return Mathf.RoundToInt(objectiveCompleted * 10) * 10;
	}
}
