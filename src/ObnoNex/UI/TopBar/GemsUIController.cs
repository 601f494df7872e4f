using ElmeNex.Core.Utils;
using ObnoNex.AppManager;
using UnityEngine;

/// <summary>
/// Gems (hard coins) counter, and the points and effects the gem rewards fly to.
/// </summary>
public class GemsUIController : TopBarCounter
{
    public Transform gemsIconTransform;
    public Transform gemsBezierTransform;
    public GameObject gemParticle2;
    public Animator gemAnimator;

    public void UpdateGemsCounter()
    {
        if (!Singleton<DordaTo>.IsInstanceValid || DordaTo.Instance.currencyController == null)
        {
            return;
        }
        SetCounterText(DordaTo.Instance.localization.GetNumberFormatted(DordaTo.Instance.currencyController.HardCoins));
    }
}
