/*
 * Fans game events out to a set of analytics modules behind the IAnalyticsEvents interface. Init
 * builds the module list once, adding an AnalyticsSwrve module and an AnalyticsDMO module only
 * when the matching BlackBoard flags are enabled, then sets up each module with this manager and
 * the debug logging switch. After that, every event method loops over the list in insertion order
 * and passes its arguments on unchanged. The age gate is an exception, splitting into passed or
 * not-passed calls, and so is the notification choice, which becomes a string. Until Init has run
 * the list is empty, so event calls do nothing. The Swrve module is also kept in its own field for
 * the user id and referrer calls.
 */
using UnityEngine;
using System;
using ElmeNex.Core.Utils;
using ObnoNex.blackBoard;
using System.Collections.Generic;


public class AnalyticsManager : MonoBehaviour
{
    /// <summary>
    /// Key passed to DebugController.ShowLogs in Init; its result decides whether the modules are
    /// told to log the events they send.
    /// </summary>
    public const string LOG_PARAM_ANALYTICS = "Analytics";
    /// <summary>
    /// Set at the end of the first successful Init; later Init calls see it and skip module
    /// creation, so the list is not filled a second time.
    /// </summary>
    protected bool                                  initialized = false;
    /// <summary>
    /// Typed reference to the same AnalyticsSwrve object that sits in the list, used by GetUserId
    /// and UpdateUserAdcquisition. Init assigns it only when the Swrve flag is on; while it is null
    /// those two calls return empty or do nothing.
    /// </summary>
    public AnalyticsSwrve                           analyticsSwerve;

    /// <summary>
    /// Modules that receive every event, in the order Init added them: Swrve before DMO. Empty
    /// before Init and when both flags are off.
    /// </summary>
    List<IAnalyticsEvents>  analytics = new List<IAnalyticsEvents>();

    /// <summary>
    /// Static, so listeners can subscribe without holding a reference to the manager; raised from
    /// OnDestroy.
    /// </summary>
    public static event Action OnAnalyticsManagerDestroyed;
    protected void OnDestroy()
    {
        // An event with no subscribers is null in C#, so this check keeps the call from throwing
        // when nobody listens.
        if(OnAnalyticsManagerDestroyed!=null)
        {
            OnAnalyticsManagerDestroyed();
        }
    }

    public void Init()
    {
        // Short-circuit order matters: ShowLogs is reached only when a valid DebugController
        // instance exists, otherwise logging is off. The value is worked out on every call but
        // used only on the first one.
        bool logEvents = Singleton<DebugController>.IsInstanceValid && Singleton<DebugController>.Instance.ShowLogs(LOG_PARAM_ANALYTICS);

        if(!initialized)
        {
            // Create all the analytics modules
            if( Singleton<BlackBoard>.Instance.Swrve.enabled )
            {
                // Kept in both the field and the list, so it gets every event like any other
                // module and still offers its extra calls.
                analyticsSwerve = new AnalyticsSwrve();
                analytics.Add(analyticsSwerve);
            }
            // The DMO module has no field of its own and is reached only through the list.
            if( Singleton<BlackBoard>.Instance.DMO.enabled )                analytics.Add(new AnalyticsDMO());

            //init analytics
            foreach (IAnalyticsEvents analyticsEvent in analytics)
            {
                // Each module gets Init(this) before its logging switch is set. A module that
                // throws here ends the loop and the method before initialized is set.
                analyticsEvent.Init(this);
                analyticsEvent.SetLogEvents(logEvents);
            }  

            // Set only after every module was created and set up, so the guard covers the whole
            // block above.
            initialized = true;
        }
    }

    public string GetUserId()
    {
        // Without a Swrve module the answer is string.Empty; otherwise it is whatever that module
        // returns.
        if( analyticsSwerve != null ) return analyticsSwerve.GetUserId();
        else return string.Empty;
    }    

    public void UpdateUserAdcquisition(string referrerId)
    {
        // Referrer data goes only to the Swrve module; without it the call is dropped and no other
        // module is told.
        if( analyticsSwerve == null) return;
        analyticsSwerve.UserAdcquisition(referrerId);
    }

    #region IAnalyticsEvents
    /// <summary>
    /// Forwards the session state to every module. The powerUps_balance dictionary is a reference,
    /// so the modules see the same dictionary the caller holds.
    /// </summary>
    public void Session_Start(string playerId, int hardCoins_balance, int softCoins_balance, Dictionary<string, int> powerUps_balance, int maxLevel, int maxLevelTier, int overallTierTally, int consecutiveFailCount, bool facebookConnected, string planetName, bool notificationsNotPrompted, bool notificationsRejected, bool notificationsAccepted, int lastLevel)
    {
        // Like every event method below, this loop has no error handling: an exception from one
        // module ends the loop, so modules later in the list miss that event.
        foreach (IAnalyticsEvents analyticsEvent in analytics)
        {
            analyticsEvent.Session_Start(playerId,hardCoins_balance, softCoins_balance, powerUps_balance, maxLevel, maxLevelTier, overallTierTally, consecutiveFailCount, facebookConnected, planetName, notificationsNotPrompted, notificationsRejected, notificationsAccepted, lastLevel);
        }  
    }

    /// <summary>
    /// Takes the same state as Session_Start except the player id.
    /// </summary>
    public void Session_End( int hardCoins_balance, int softCoins_balance, Dictionary<string, int> powerUps_balance, int maxLevel, int maxLevelTier, int overallTierTally, int consecutiveFailCount, bool facebookConnected, string planetName, bool notificationsNotPrompted, bool notificationsRejected, bool notificationsAccepted, int lastLevel)
    {
        foreach (IAnalyticsEvents analyticsEvent in analytics)
        {
            analyticsEvent.Session_End(hardCoins_balance, softCoins_balance, powerUps_balance, maxLevel, maxLevelTier, overallTierTally, consecutiveFailCount, facebookConnected, planetName, notificationsNotPrompted, notificationsRejected, notificationsAccepted, lastLevel);
        }
    }

    public void GameAction_Start(string playerId, string mapID, int level, int tier, int num_powerups_used, string missionId, int continue_offer)
    {
        foreach (IAnalyticsEvents analyticsEvent in analytics)
        {
            analyticsEvent.GameAction_Start(playerId, mapID, level, tier, num_powerups_used, missionId, continue_offer);
        }
    }

    /// <summary>
    /// Fail and Abandon send both moves remaining and percent completed. SoftFail sends only
    /// percent completed, and Success only moves remaining.
    /// </summary>
    public void GameAction_Fail(string playerId, string mapID, int level, int moves_remaining, float percent_completed, int tier, int num_powerups_used, string missionId, 
                                int reshuffles, int triggerTiles, int freeFalls, int continue_offer, string dynamic_dif, float param_dynamic, int extra_moves)
    {
        foreach (IAnalyticsEvents analyticsEvent in analytics)
        {
            analyticsEvent.GameAction_Fail(playerId, mapID, level, moves_remaining, percent_completed, tier, num_powerups_used, missionId, reshuffles, triggerTiles, freeFalls, continue_offer, dynamic_dif, param_dynamic, extra_moves);
        }
    }

    public void GameAction_Success(string playerId, string mapID, int level, int moves_remaining, int tier, int num_powerups_used, string missionId, 
                                   int reshuffles, int triggerTiles, int freeFalls, int continue_offer, string dynamic_dif, float param_dynamic, int extra_moves)
    {
        foreach (IAnalyticsEvents analyticsEvent in analytics)
        {
            analyticsEvent.GameAction_Success(playerId, mapID, level, moves_remaining, tier, num_powerups_used, missionId, reshuffles, triggerTiles, freeFalls, continue_offer, dynamic_dif, param_dynamic, extra_moves);
        }
    }

    public void GameAction_SoftFail(string playerID, string mapID, int level, float percent_completed, int tier, int num_powerups_used, string missionId, 
                                    int reshuffles, int triggerTiles, int freeFalls, int continue_offer, string dynamic_dif, float param_dynamic, int extra_moves)
    {
        foreach (IAnalyticsEvents analyticsEvent in analytics)
        {
            analyticsEvent.GameAction_SoftFail(playerID, mapID, level, percent_completed, tier, num_powerups_used, missionId, reshuffles, triggerTiles, freeFalls, continue_offer, dynamic_dif, param_dynamic, extra_moves);
        }
    }

    public void GameAction_Abandon(string playerID, string mapID, int level, int moves_remaing, float percent_completed, int tier, int num_powerups_used, string missionId, 
                                   int reshuffles, int triggerTiles, int freeFalls, int continue_offer, string dynamic_dif, float param_dynamic, int extra_moves)
    {
        foreach (IAnalyticsEvents analyticsEvent in analytics)
        {
            analyticsEvent.GameAction_Abandon(playerID, mapID, level, moves_remaing, percent_completed, tier, num_powerups_used, missionId, reshuffles, triggerTiles, freeFalls, continue_offer, dynamic_dif, param_dynamic, extra_moves);
        }
    }

    /// <summary>
    /// Sends continue offer and dynamic difficulty fields that GameAction_ChargePowerUp below does
    /// not carry.
    /// </summary>
    public void GameAction_UsePowerUp(string playerID, string mapID, string powerup_name, int level, float percent_completed, int tier, int continue_offer,
                                        string dynamic_dif, float param_dynamic, int extra_moves)
    {
        foreach (IAnalyticsEvents analyticsEvent in analytics)
        {
            analyticsEvent.GameAction_UsePowerUp(playerID, mapID, powerup_name , level, percent_completed, tier, continue_offer, dynamic_dif, param_dynamic, extra_moves);
        }
    }

    public void GameAction_ChargePowerUp(string playerID, string mapID, string powerup_name, int level, float percent_completed, int tier)
    {
        foreach (IAnalyticsEvents analyticsEvent in analytics)
        {
            analyticsEvent.GameAction_ChargePowerUp(playerID, mapID, powerup_name, level, percent_completed, tier);
        }
    }

    /// <summary>
    /// Splits one call into two different module calls by age. IsAdultByAge is true from 13 up, so
    /// age 13 goes to GameAction_AgeGate_Passed and age 12 goes to GameAction_AgeGate_NoPassed.
    /// </summary>
    public void GameAction_AgeGate(string playerID, int age)
    {
        bool is_adult = IsAdultByAge(age);

        if(is_adult)
        {
            foreach (IAnalyticsEvents analyticsEvent in analytics)
            {
                // The age is sent as text, so 13 becomes "13", matching the string parameter of
                // the module methods.
                analyticsEvent.GameAction_AgeGate_Passed( playerID, age.ToString() );
            }
        }
        else
        {
            foreach (IAnalyticsEvents analyticsEvent in analytics)
            {
                analyticsEvent.GameAction_AgeGate_NoPassed( playerID, age.ToString() );
            }
        }
    }

    public void GameAction_Notification(string playerID, bool accepted)
    {
        foreach (IAnalyticsEvents analyticsEvent in analytics)
        {
            // The bool becomes the text the modules receive: true sends "Accept" and false sends
            // "Deny".
            analyticsEvent.GameAction_Notification( playerID , accepted ? "Accept" : "Deny" );
        }
    }

    /// <summary>
    /// Start and End take the same two values; only Step adds which FTUE it is and the step number,
    /// both as strings.
    /// </summary>
    public void GameAction_FTUE_Start(string playerID, string version)
    {
        foreach (IAnalyticsEvents analyticsEvent in analytics)
        {
            analyticsEvent.GameAction_FTUE_Start(playerID, version);
        }
    }

    public void GameAction_FTUE_Step(string playerID, string version, string wich_ftue, string stepNumber )
    {
        foreach (IAnalyticsEvents analyticsEvent in analytics)
        {
            analyticsEvent.GameAction_FTUE_Step(playerID, version, wich_ftue , stepNumber);
        }
    }

    public void GameAction_FTUE_End(string playerID, string version)
    {
        foreach (IAnalyticsEvents analyticsEvent in analytics)
        {
            analyticsEvent.GameAction_FTUE_End(playerID, version);
        }
    }

    public void GameAction_Store_Visited(string playerID, string location_where_store_was_launched, string map_ID, int max_level)
    {
        foreach (IAnalyticsEvents analyticsEvent in analytics)
        {
            analyticsEvent.GameAction_Store_Visited(playerID, location_where_store_was_launched, map_ID, max_level);
        }
    }

    public void GameAction_Purchase_Restored(string playerID, string itemID)
    {
        foreach (IAnalyticsEvents analyticsEvent in analytics)
        {
            analyticsEvent.GameAction_Purchase_Restored(playerID, itemID);
        }
    }

    /// <summary>
    /// Sent, Received and Request take the same five values and differ only in which module method
    /// they reach.
    /// </summary>
    public void GameAction_Viral_Sent(string playerID, string sent_location, string sent_item, string otherSocialID, int level)
    {
        foreach (IAnalyticsEvents analyticsEvent in analytics)
        {
            analyticsEvent.GameAction_Viral_Sent(playerID, sent_location, sent_item, otherSocialID, level);
        }
    }

    public void GameAction_Viral_Received(string playerID, string sent_location, string sent_item, string otherSocialID, int level)
    {
        foreach (IAnalyticsEvents analyticsEvent in analytics)
        {
            analyticsEvent.GameAction_Viral_Received(playerID, sent_location, sent_item, otherSocialID, level);
        }
    }

    public void GameAction_Viral_Request(string playerID, string sent_location, string sent_item, string otherSocialID, int level)
    {
        foreach (IAnalyticsEvents analyticsEvent in analytics)
        {
            analyticsEvent.GameAction_Viral_Request(playerID, sent_location, sent_item, otherSocialID, level);
        }
    }

    /// <summary>
    /// Missions analytics
    /// </summary>
    public void GameAction_Mission_Assigned(string playerID, string mapID, int missionID, string characterName, string type, int maxLevel, int levelNumber)
    {
        // Mission events carry the mission id as an int, while the game action events above take
        // missionId as a string.
        foreach (IAnalyticsEvents analyticsEvent in analytics)
        {
            analyticsEvent.GameAction_Mission_Assigned(playerID, mapID, missionID, characterName, type, maxLevel, levelNumber);
        }
    }

    /// <summary>
    /// Missions analytics
    /// </summary>
    public void GameAction_Mission_Progress(string playerID, string mapID, int missionID, string characterName, string type, int maxLevel, int levelNumber, float percentOfGoalCompleted)
    {
        foreach (IAnalyticsEvents analyticsEvent in analytics)
        {
            analyticsEvent.GameAction_Mission_Progress(playerID, mapID, missionID, characterName, type, maxLevel, levelNumber, percentOfGoalCompleted);
        }
    }

    /// <summary>
    /// Missions analytics
    /// </summary>
    public void GameAction_Mission_Complete(string playerID, string mapID, int missionID, string characterName, string type, int maxLevel, int levelNumber)
    {
        foreach (IAnalyticsEvents analyticsEvent in analytics)
        {
            analyticsEvent.GameAction_Mission_Complete(playerID, mapID, missionID, characterName, type, maxLevel, levelNumber);
        }
    }

    /// <summary>
    /// Missions analytics
    /// </summary>
    public void GameAction_Mission_RewardCollect(string playerID, string mapID, int missionID, string characterName, string type, int maxLevel, int levelNumber)
    {
        foreach (IAnalyticsEvents analyticsEvent in analytics)
        {
            analyticsEvent.GameAction_Mission_RewardCollect(playerID, mapID, missionID, characterName, type, maxLevel, levelNumber);
        }
    }

    /// <summary>
    /// Characters analytics
    /// </summary>
    public void GameAction_Character_LevelUp(string playerID, string mapID, int characterLevel, string characterName, int missionID, int maxLevel, int levelNumber)
    {
        foreach (IAnalyticsEvents analyticsEvent in analytics)
        {
            analyticsEvent.GameAction_Character_LevelUp(playerID, mapID, characterLevel, characterName, missionID, maxLevel, levelNumber);
        }
    }

    /// <summary>
    /// DLC analytics
    /// </summary>
    public void GameAction_View_Dlc(string playerID, string dlcID)
    {
        // The DLC methods pass only the player and DLC ids; only GameAction_Fail_Dlc adds a
        // reason.
        foreach (IAnalyticsEvents analyticsEvent in analytics)
        {
            analyticsEvent.GameAction_View_Dlc(playerID, dlcID);
        }
    }

    /// <summary>
    /// DLC analytics
    /// </summary>
    public void GameAction_Cancel_Dlc(string playerID, string dlcID)
    {
        foreach (IAnalyticsEvents analyticsEvent in analytics)
        {
            analyticsEvent.GameAction_Cancel_Dlc(playerID, dlcID);
        }
    }

    /// <summary>
    /// DLC analytics
    /// </summary>
    public void GameAction_Initiate_Dlc(string playerID, string dlcID)
    {
        foreach (IAnalyticsEvents analyticsEvent in analytics)
        {
            analyticsEvent.GameAction_Initiate_Dlc(playerID, dlcID);
        }
    }

    /// <summary>
    /// DLC analytics
    /// </summary>
    public void GameAction_Complete_Dlc(string playerID, string dlcID)
    {
        foreach (IAnalyticsEvents analyticsEvent in analytics)
        {
            analyticsEvent.GameAction_Complete_Dlc(playerID, dlcID);
        }
    }

    /// <summary>
    /// DLC analytics
    /// </summary>
    public void GameAction_Fail_Dlc(string playerID, string dlcID, string failureReason)
    {
        foreach (IAnalyticsEvents analyticsEvent in analytics)
        {
            analyticsEvent.GameAction_Fail_Dlc(playerID, dlcID, failureReason);
        }
    }

    /// <summary>
    /// elapsed_time is an int whose unit is set by the caller; it is passed on unchanged.
    /// </summary>
    public void Timing_Step_Timing(string playerID, int elapsed_time, string map_ID, int player_level, int tier)
    {
        foreach (IAnalyticsEvents analyticsEvent in analytics)
        {
            analyticsEvent.Timing_Step_Timing(playerID, elapsed_time, map_ID, player_level, tier);
        }
    }	

    /// <summary>
    /// Page_View and Navigation_Action carry no player id; the modules get only screen or button
    /// names and locations.
    /// </summary>
    public void Page_View(string screen_name, string from_location)
    {
        foreach (IAnalyticsEvents analyticsEvent in analytics)
        {
            analyticsEvent.Page_View(screen_name, from_location);
        }
    }

    public void Navigation_Action(string button_pressed, string from_location, string to_location)
    {
        foreach (IAnalyticsEvents analyticsEvent in analytics)
        {
            analyticsEvent.Navigation_Action(button_pressed, from_location, to_location);
        }
    }

    public void AdAction_FreeGiftAvailable(string playerID , string placement , string action)
    {
        foreach (IAnalyticsEvents analyticsEvent in analytics)
        {
            analyticsEvent.AdAction_FreeGiftAvailable(playerID , placement , action);
        }
    }

    public void AdAction_RateUs(string playerID , string placement , string action)
    {
        foreach (IAnalyticsEvents analyticsEvent in analytics)
        {
            analyticsEvent.AdAction_RateUs(playerID , placement , action);
        }
    }

    /// <summary>
    /// The three SocialFunctions calls take no arguments, so the modules learn only that the event
    /// happened.
    /// </summary>
    public void SocialFunctions_NotificationLauchApp()
    {
        foreach (IAnalyticsEvents analyticsEvent in analytics)
        {
            analyticsEvent.SocialFunctions_NotificationLauchApp();
        }
    }

    public void SocialFunctions_SubscribeNotificationAccepted()
    {
        foreach (IAnalyticsEvents analyticsEvent in analytics)
        {
            analyticsEvent.SocialFunctions_SubscribeNotificationAccepted();
        }
    }

    public void SocialFunctions_SubscribeNotificationDenied()
    {
        foreach (IAnalyticsEvents analyticsEvent in analytics)
        {
            analyticsEvent.SocialFunctions_SubscribeNotificationDenied();
        }
    }

    /// <summary>
    /// The economy events mix number types: cost here is an int, CurrencyGiven sends a double
    /// amount, and the currency purchase and use calls send a float coin balance.
    /// </summary>
    public void VirtualEconomy_UserPurchase(string itemName, string currency, int cost, int quantity)
    {
        foreach (IAnalyticsEvents analyticsEvent in analytics)
        {
            analyticsEvent.VirtualEconomy_UserPurchase(itemName, currency, cost, quantity);
        }
    }

    public void VirtualEconomy_CurrencyGiven(string givenCurrency, double amount, string reason)
    {
        foreach (IAnalyticsEvents analyticsEvent in analytics)
        {
            analyticsEvent.VirtualEconomy_CurrencyGiven(givenCurrency, amount, reason);
        }
    }

    public void VirtualEconomy_ItemPurchase(string item_name , int level , string location)
    {
        foreach (IAnalyticsEvents analyticsEvent in analytics)
        {
            analyticsEvent.VirtualEconomy_ItemPurchase(item_name, level, location);
        }
    }

    public void VirtualEconomy_CurrencyPurchase( string playerID, string currencyName, int level, string location, int amount, string appStoreProductId, float coinsBalance, string appStoreCost,
                                                string appStoreCurrency , string appStoreId , string durability , string purchaseLocationContext , string mapId , int levelTier)
    {
        foreach (IAnalyticsEvents analyticsEvent in analytics)
        {
            analyticsEvent.VirtualEconomy_CurrencyPurchase(playerID, currencyName, level, location, amount, appStoreProductId, coinsBalance, appStoreCost, 
                                                            appStoreCurrency, appStoreId, durability, purchaseLocationContext, mapId, levelTier);
        }
    }

    public void VirtualEconomy_CurrencyUsed(string playerID, string currencyName, int level, string location, int cost, string item_coin_used_for, string itemCategory, float coinsBalance,
                                            string durability , string purchaseLocationContext , string mapId , int levelTier)
    {
        foreach (IAnalyticsEvents analyticsEvent in analytics)
        {
            analyticsEvent.VirtualEconomy_CurrencyUsed(playerID, currencyName, level, location, cost, item_coin_used_for, itemCategory,  coinsBalance, durability, 
                                                        purchaseLocationContext , mapId , levelTier);
        }
    }

    public void VirtualEconomy_CurrencyEarned(string playerID, string currencyName, int level, string location, int amount, float coinsBalance, 
                                                string purchaseLocationContext , string mapId , int levelTier , string currencySource)
    {
        foreach (IAnalyticsEvents analyticsEvent in analytics)
        {
            analyticsEvent.VirtualEconomy_CurrencyEarned(playerID, currencyName, level, location, amount, coinsBalance,
                    purchaseLocationContext, mapId, levelTier, currencySource);
        }
    }

    /// <summary>
    /// Mirrors VirtualEconomy_CurrencyEarned but has no coin balance, and sends an item source in
    /// place of the currency source.
    /// </summary>
    public void VirtualEconomy_BoosterEarned(string playerID , string boosterName, int level, string location, int amount, 
                                                string purchaseLocationContext , string mapId , int levelTier , string itemSource)
    {
        foreach (IAnalyticsEvents analyticsEvent in analytics)
        {
            analyticsEvent.VirtualEconomy_BoosterEarned(playerID, boosterName, level, location, amount,
                    purchaseLocationContext, mapId, levelTier, itemSource);
        }
    }

    /// <summary>
    /// Player walet on events
    /// </summary>
    public void PlayerInfo_SendPlayerInfo(string playerID, int powerUpBalance, int hardCurrencyBalance, int softCurrencyBalance, int level, string mapId )
    {
        // powerUpBalance here is a single int total, unlike the per-key dictionary sent with the
        // session events.
        foreach (IAnalyticsEvents analyticsEvent in analytics)
        {
            analyticsEvent.PlayerInfo_SendPlayerInfo( playerID, powerUpBalance, hardCurrencyBalance, softCurrencyBalance , level, mapId );
        }
    }

    /// <summary>
    /// AB Tests
    /// </summary>
    public void TestImpression( string playerID , int control , string test, int variant, string description)
    {
        // Each call reaches every module with nothing filtered here, so repeated calls send
        // repeated impressions.
        foreach (IAnalyticsEvents analyticsEvent in analytics)
        {
            analyticsEvent.TestImpression( playerID, control, test, variant, description);
        }
    }

    /// <summary>
    /// Real currency commerce analytics
    /// </summary>
    public void PaymentAction(   string playerID , string map_ID , string location_bought , int tier , int quantity ,
                                    string productId, string productName, double productPrice, string currency, float amount_paid, bool isConsumable, int level , string locale , string base64Receipt)
    {
        // base64Receipt is handed on exactly as given; this class neither decodes nor checks it.
        // productPrice is a double, while amount_paid is a float.
        foreach (IAnalyticsEvents analyticsEvent in analytics)
        {
            analyticsEvent.PaymentAction( playerID , map_ID , location_bought , tier , quantity ,
                                            productId , productName , productPrice, currency, amount_paid, isConsumable, level , locale , base64Receipt);
        }
    }
    
    /// <summary>
    /// Real currency commerce analytics
    /// </summary>
    public void ReceiptValidation(string playerID, string itemId, string receiptId, int errorCode)
    {
        // errorCode is passed through as the caller reports it; this class does not interpret it.
        foreach (IAnalyticsEvents analyticsEvent in analytics)
        {
            analyticsEvent.ReceiptValidation( playerID, itemId, receiptId, errorCode );
        }
    }

    public void UserData(   int hardCoins_balance, int softCoins_balance, Dictionary<string, int> powerUps_balance, int maxLevel, int maxLevelTier, int overallTierTally,
                         int consecutiveFailCount, bool facebookConnected, string planetName, bool notificationsNotPrompted, bool notificationsRejected, bool notificationsAccepted,
                         int lastLevel)
    {
        // Takes the same thirteen values as Session_End and forwards them under a separate module
        // call.
        foreach (IAnalyticsEvents analyticsEvent in analytics)
        {
            analyticsEvent.UserData(hardCoins_balance, softCoins_balance, powerUps_balance, maxLevel, maxLevelTier, overallTierTally,
                consecutiveFailCount, facebookConnected, planetName, notificationsNotPrompted, notificationsRejected, notificationsAccepted, lastLevel);
        }
    }
    #endregion       
    
    /// <summary>
    /// Maps 0 to "easy", 1 to "medium" and 2 to "hard". Any other value, such as 3 or -1, leaves
    /// the starting string.Empty.
    /// </summary>
    private string GetDifficultyString(int diff)
    {
        string difficulty_str = string.Empty;

        switch(diff)
        {
            case 0 : difficulty_str = "easy"; break;
            case 1 : difficulty_str = "medium"; break;
            case 2 : difficulty_str = "hard"; break;
        }

        return difficulty_str;
    }

    /// <summary>
    /// Returns true for any age of 13 or more and false below that, so 12 gives false and 13 gives
    /// true; negative ages count as not adult.
    /// </summary>
    private bool IsAdultByAge( int age )
    {
        bool is_adult = false;

        if(age >= 13)
        {
            is_adult = true;
        }

        return is_adult;
    }
}
