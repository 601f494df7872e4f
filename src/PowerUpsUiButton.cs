using System;
using UnityEngine;

/// <summary>
/// The in-game button that opens and closes the power-ups panel. Closing it raises OnHidePowerUps,
/// so a power-up still selected is deselected.
/// </summary>
public class PowerUpsUiButton : MonoBehaviour
{
    public static event Action OnHidePowerUps;

    public GameObject powerUpsPanel;
    public Animator panelAnimator;

    public bool IsShowing { get; private set; }

    public void Toggle()
    {
        if (IsShowing)
        {
            HidePowerUps();
        }
        else
        {
            ShowPowerUps();
        }
    }

    public void ShowPowerUps()
    {
        IsShowing = true;
        SetPanel("Show");
    }

    public void HidePowerUps()
    {
        IsShowing = false;
        SetPanel("Hide");
        if (OnHidePowerUps != null)
        {
            OnHidePowerUps();
        }
    }

    private void SetPanel(string trigger)
    {
        if (panelAnimator != null)
        {
            panelAnimator.SetTrigger(trigger);
        }
        else if (powerUpsPanel != null)
        {
            powerUpsPanel.SetActive(IsShowing);
        }
    }
}
