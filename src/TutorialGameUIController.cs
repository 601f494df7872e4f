/*
 * Turns the game UI's power-up buttons on or off for tutorials, keeping one cached flag per button
 * so repeated calls are skipped unless forced. The cache is built on first use with every button
 * marked active and sized to the UI's button count at that moment. When the UI does not exist yet,
 * the parameterless activate and the deactivate-all path wait for it in a coroutine and then apply
 * the change.
 */
using UnityEngine;

using System.Collections;
using System.Collections.Generic;

using ElmeNex.Core.Utils;

using ObnoNex.Game.Match3Engine.GameFlow;

public class TutorialGameUIController : Singleton<TutorialGameUIController>
{
    private List<bool> powerUpsActivation;

    /// <summary>
    /// A call with no arguments binds to this overload rather than to the one taking an optional
    /// force flag.
    /// </summary>
    public void ActivateAllPowerUps()
    {
        if (SWGame.Instance.UI == null)
        {
            Debug.LogError("UI ES NULL. RETRASA ACCION");
            StartCoroutine(DelayedActivatePowerUp());
            return;
        }
        for (int i = 0; i < SWGame.Instance.UI.GetPowerUpGameObjectCount(); i++)
        {
            ActivatePowerUp(i);
        }
    }

    IEnumerator DelayedActivatePowerUp()
    {
        yield return new WaitUntil(() => SWGame.Instance.UI != null);
        Debug.LogError("DelayedActivatePowerUp");
        for (int i = 0; i < SWGame.Instance.UI.GetPowerUpGameObjectCount(); i++)
        {
            ActivatePowerUp(i);
        }
    }

    private IEnumerator DelayedDeactivatePowerUp(bool force)
    {
        yield return new WaitUntil(() => SWGame.Instance.UI != null);
        for (int i = 0; i < SWGame.Instance.UI.GetPowerUpGameObjectCount(); i++)
        {
            DeactivatePowerUp(i, force);
        }
    }

    public void DeactivateAllPowerUps(bool force = false)
    {
        if (!SWGame.IsInstanceValid) return;
        // If the UI does not exist yet, deactivation is retried once it appears.
        if (SWGame.Instance.UI == null)
        {
            StartCoroutine(DelayedDeactivatePowerUp(force));
            return;
        }
        for (int i = 0; i < SWGame.Instance.UI.GetPowerUpGameObjectCount(); i++)
        {
            DeactivatePowerUp(i, force);
        }
    }

    public void ActivateAllPowerUps(bool force = false)
    {
        if (!SWGame.IsInstanceValid) return;
        for (int i = 0; i < SWGame.Instance.UI.GetPowerUpGameObjectCount(); i++)
        {
            ActivatePowerUp(i, false, force);
        }
    }

    public void ActivatePowerUp(int powerUpIndex, bool playAnimation = false, bool force = false)
    {
        if (!SWGame.IsInstanceValid) return;
        if (powerUpsActivation == null) GenerateCachedButtonsActivation();
        // Because the cache starts all true, the first ActivatePowerUp(0) without force does
        // nothing, while DeactivatePowerUp(0) goes through and sets the flag false, after which
        // activation works.
        bool isActive = IsActivePowerUpButton(powerUpIndex);
        if (force || !isActive)
        {
            SWGame.Instance.UI.ActivatePowerUp(powerUpIndex, playAnimation);
            SetActivePowerUpButton(powerUpIndex, true);
        }
    }

    public void DeactivatePowerUp(int powerUpIndex, bool force = false)
    {
        if (!SWGame.IsInstanceValid) return;
        if (powerUpsActivation == null) GenerateCachedButtonsActivation();
        bool isActive = IsActivePowerUpButton(powerUpIndex);
        if (force || isActive)
        {
            SWGame.Instance.UI.DeactivatePowerUp(powerUpIndex);
            SetActivePowerUpButton(powerUpIndex, false);
        }
    }

    /// <summary>
    /// Marks every button active, and needs the UI to exist so its button count can be read.
    /// </summary>
    private void GenerateCachedButtonsActivation()
    {
        if (!SWGame.IsInstanceValid) return;
        powerUpsActivation = new List<bool>();
        for (int i = 0; i < SWGame.Instance.UI.GetPowerUpGameObjectCount(); i++)
        {
            powerUpsActivation.Add(true);
        }
    }

    private bool IsActivePowerUpButton(int powerUpIndex)
    {
        if (powerUpsActivation == null) return false;
        // The index must lie within the count cached at first use.
        return powerUpsActivation[powerUpIndex];
    }

    private void SetActivePowerUpButton(int powerUpIndex, bool activation)
    {
        if (powerUpsActivation == null) return;
        powerUpsActivation[powerUpIndex] = activation;
    }
}
