using System;
using UnityEngine;

/// <summary>
/// The in-game button of the power-ups panel. OnHidePowerUps tells that the panel closed, so a
/// power-up still selected is deselected.
/// </summary>
public class PowerUpsUiButton : MonoBehaviour
{
    public static event Action OnHidePowerUps;
}
