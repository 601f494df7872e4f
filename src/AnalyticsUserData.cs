/*
 * Plain data holder for one player's state, with the same fields in the same order as the
 * parameters of AnalyticsManager.Session_Start; it has no methods of its own.
 */
using System.Collections.Generic;

public class AnalyticsUserData
{
    public string                               playerId;
    public int                                  hardCoins_balance;
    public int                                  softCoins_balance;
    /// <summary>
    /// Counts keyed by string; stays null until assigned, since no initialiser is given.
    /// </summary>
    public Dictionary<string,int>               powerUps_balance;                            
    public int                                  maxLevel;
    public int                                  maxLevelTier;
    public int                                  overallTierTally;
    public int                                  consecutiveFailCount;
    public bool                                 facebookConnected;
    public string                               planetName;
    public bool                                 notificationsNotPrompted;
    public bool                                 notificationsRejected;
    public bool                                 notificationsAccepted;
    public int                                  lastLevel;
}
