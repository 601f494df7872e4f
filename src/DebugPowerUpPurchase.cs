/*
 * Holds a power-up name set in the Inspector and an amount that defaults to 1.
 */
using UnityEngine;
using ElmeNex.Core.Utils;
using ObnoNex.AppManager;
using ObnoNex.CurrencySystem;
using ObnoNex.PowerUps;

public class DebugPowerUpPurchase : MonoBehaviour
{
    public string powerUpName;
    public int    amount = 1;


    public void PurhcasePowerUp()
    {
    }
}
