/*
 * Serializable data for an unlocked power-up: its id, restricted to power-up items, plus optional
 * custom unlock and description texts.
 */
using System;
using UnityEngine;
using ElmeNex.Core.Utils;
using ObnoNex.AppManager;

namespace ObnoNex.UI.PopUps
{
    [Serializable]
    public class PowerUpUnlockedInfo
    {
        [VirtualItem(VirtualItemData.VirtualItemTypes.POWERUP)]
        public string powerUp;
        public string customUnlockedText;
        public string customDescriptionText;
    }
}
