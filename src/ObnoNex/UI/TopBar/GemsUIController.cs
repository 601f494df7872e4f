using ElmeNex.Core.Utils;
using ObnoNex.AppManager;
using ObnoNex.CurrencySystem;
using UnityEngine;

/// <summary>
/// Gems (hard coins) counter, following every change of the gems, and the points and effects the gem rewards fly to.
/// </summary>
public class GemsUIController : TopBarCounter
{
    public Transform gemsIconTransform;
    public Transform gemsBezierTransform;
    public GameObject gemParticle2;
    public Animator gemAnimator;

    private void OnEnable()
    {
        CurrencyController.OnHardCoinsValueChanged += UpdateGemsCounter;
        UpdateGemsCounter();
    }

    private void OnDisable()
    {
        CurrencyController.OnHardCoinsValueChanged -= UpdateGemsCounter;
    }

    public void UpdateGemsCounter()
    {
        if (!Singleton<DordaTo>.IsInstanceValid || DordaTo.Instance.currencyController == null)
        {
            return;
        }
        SetCounterText(DordaTo.Instance.localization.GetNumberFormatted(DordaTo.Instance.currencyController.HardCoins));
    }
}
