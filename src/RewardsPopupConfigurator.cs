/*
 * Passes the popup parameters to the RewardsPopupWindowView on the same object. Parameter 0 must
 * be the chest name string and parameter 1 the reward list; any other types make the casts throw.
 */
using System.Collections.Generic;
using UnityEngine;
using ElmeNex.Core.Utils;
using JsonFx.Json;
using ObnoNex.AppManager;
using ObnoNex.RewardsSystem;
using ObnoNex.UI.PopUps;
using ObnoNex.UI.PopUps.RewardsPopup;
using ObnoNex.Utils;
using ObnoNex.blackBoard;

public class RewardsPopupConfigurator : WindowViewConfigurator
{
    #region PROTECTED_METHODS

    protected override void DynamicConfigure(WindowViewConfiguration configuration)
    {
        string chestName = (string)configuration.parameters[0];
        List<Reward> rewards =(List<Reward>)configuration.parameters[1];
        GetComponent<RewardsPopupWindowView>().Configure(chestName, rewards);
    }
    #endregion
}
