/*
 * Shows a popup for a selected power-up with its sprite, title and text, and hides it when the
 * power-up is launched, its manual part ends, a free fall happens or the lose condition is
 * reached. InitComponent stores the power-up and subscribes the handlers to static power-up and
 * match-3 events. DeactivatePopUp raises the deactivated event, hides the object and unsubscribes
 * the handlers. Static activated and deactivated events let other code track the open popup.
 */
using System;
using ObnoNex.PowerUps.Abstract;
using UnityEngine;
using UnityEngine.UI;

public class PowerUpPopUpController : MonoBehaviour
{
    #region EVENTS

    public static event Action<PowerUpPopUpController> OnPowerUpPopUpActivated;

    public static event Action<PowerUpPopUpController> OnPowerUpPopUpDeactivated;

    #endregion

    #region PUBLIC PARAMETERS

    public Image powerUpImage;

    public LocalizeNonRomanicSelector powerUpTitle;

    public Text powerUpText;

    /// <summary>
    /// While true, the manual-part-ended event and the cancel button leave the popup open;
    /// launching the power-up clears it.
    /// </summary>
    [HideInInspector]
    public bool hasToUseTutorial = false;
    
    #endregion

    #region PRIVATE PARAMETERS

    private AbstractPowerUp powerUp;
    private Vector3 originalPos;

    #endregion

    #region GETTERS

    public AbstractPowerUp CurrentPowerUp
    {
        get { return powerUp; }
    }

    #endregion

    #region UNITY CALLBACKS

    /// <summary>
    /// The events are static, so the handlers are removed here in case the object is destroyed
    /// while the popup is still active.
    /// </summary>
    private void OnDestroy()
    {
        AbstractPowerUp.OnLaunchedPowerUp -= HandleOnLaunchedPowerUp;
        AbstractPowerUp.OnPowerUpManualPartEnded -= HandleOnPowerUpManualPartEnded;
        Match3Logic.OnFreeFall -= HandleOnFreeFall;
        Match3Logic.OnLoseConditionReached -= HandleOnLoseConditionReached;
    }

    #endregion

    #region CALLBACK LISTENERS

    private void HandleOnLaunchedPowerUp(AbstractPowerUp obj)
    {
        DeactivatePopUp();
        hasToUseTutorial = false;
    }

    private void HandleOnPowerUpManualPartEnded(AbstractPowerUp obj)
    {
        if (hasToUseTutorial)
            return;

        DeactivatePopUp();
    }

    /// <summary>
    /// A lose condition and a free fall both cancel the power-up the way the cancel button does, by
    /// pressing its button, and then close the popup; they rely on powerUp having been set by
    /// InitComponent.
    /// </summary>
    private void HandleOnLoseConditionReached()
    {
        powerUp.PressPowerUpButton();
        DeactivatePopUp();
    }

    private void HandleOnFreeFall()
    {
        powerUp.PressPowerUpButton();
        DeactivatePopUp();
    }

    #endregion

    #region PUBLIC FUNCTIONS

    /// <summary>
    /// Each call leaves one subscription of each handler; DeactivatePopUp removes them.
    /// </summary>
    public void InitComponent(AbstractPowerUp _powerUp, Sprite powerUpSprite, string title, string text)
    {
        powerUp = _powerUp;
        powerUpImage.sprite = powerUpSprite;
        powerUpTitle.text = title;
        powerUpText.text = text;

        if (OnPowerUpPopUpActivated != null)
        {
            OnPowerUpPopUpActivated(this);
        }

        AbstractPowerUp.OnLaunchedPowerUp -= HandleOnLaunchedPowerUp;
        AbstractPowerUp.OnPowerUpManualPartEnded -= HandleOnPowerUpManualPartEnded;
        Match3Logic.OnFreeFall -= HandleOnFreeFall;
        Match3Logic.OnLoseConditionReached -= HandleOnLoseConditionReached;

        AbstractPowerUp.OnLaunchedPowerUp += HandleOnLaunchedPowerUp;
        AbstractPowerUp.OnPowerUpManualPartEnded += HandleOnPowerUpManualPartEnded;
        Match3Logic.OnFreeFall += HandleOnFreeFall;
        Match3Logic.OnLoseConditionReached += HandleOnLoseConditionReached;
    }

    /// <summary>
    /// Ignored while the tutorial flag is set or before any power-up has been assigned.
    /// </summary>
    public void PressCancelButton()
    {
        if (hasToUseTutorial || powerUp == null)
            return;

        powerUp.PressPowerUpButton();
        DeactivatePopUp();
    }

    #endregion

    #region PRIVATE FUNCTIONS

    private void DeactivatePopUp()
    {
        if (OnPowerUpPopUpDeactivated != null)
        {
            OnPowerUpPopUpDeactivated(this);
        }

        if (gameObject != null)
        {
            gameObject.SetActive(false);
        }

        AbstractPowerUp.OnLaunchedPowerUp -= HandleOnLaunchedPowerUp;
        AbstractPowerUp.OnPowerUpManualPartEnded -= HandleOnPowerUpManualPartEnded;
        Match3Logic.OnFreeFall -= HandleOnFreeFall;
        Match3Logic.OnLoseConditionReached -= HandleOnLoseConditionReached;
    }

    #endregion
}
