/*
 * Tutorial step that keeps playing until the player toggles any common power-up. PlayTutorial
 * subscribes to the static toggle event. The first toggle then unsubscribes, optionally stops this
 * tutorial item through the tutorials manager, optionally hides the power-up cancel button, and
 * marks the step finished for IsPlayingTutorial. When the object is destroyed, it can also
 * deactivate every power-up through the tutorial game UI.
 */
using UnityEngine;
using ObnoNex.PowerUps.Abstract;
using ObnoNex.Game.Match3Engine.GameFlow;

public class CommonPowerUpPushedTutorialItem : AbstractTutorialItem
{
    public bool stopFullTutorial = true;
    public bool hideCancelButton = true;
    public bool deactivateAllPowerUpAfterUse = true;

    private bool tutorialFinished = false;

    protected override void OnDestroy()
    {
        base.OnDestroy();
        CommonPowerUp.OnCommonPowerUpToggled -= HandleOnCommonPowerUpToggled;
        if (deactivateAllPowerUpAfterUse && TutorialGameUIController.IsInstanceValid)
        {
            TutorialGameUIController.Instance.DeactivateAllPowerUps();
        }
    }

    public override void PlayTutorial()
    {
        CommonPowerUp.OnCommonPowerUpToggled += HandleOnCommonPowerUpToggled;
    }

    public override bool IsPlayingTutorial()
    {
        return !tutorialFinished;
    }

    void HandleOnCommonPowerUpToggled(CommonPowerUp obj)
    {
        // Unsubscribing first makes the handler run once per PlayTutorial, even if more toggles
        // follow.
        CommonPowerUp.OnCommonPowerUpToggled -= HandleOnCommonPowerUpToggled;
        if (stopFullTutorial)
        {
            StopAllGroup();
        }

        if (hideCancelButton)
        {
            SWGame.Instance.UI.HidePowerUpCancelButton();
        }

        tutorialFinished = true;
    }

    private void StopAllGroup()
    {
        // If no manager is found, nothing is stopped, but the step is still marked finished.
        TutorialsManager manager = GetTutorialManager();
        if (manager != null)
        {
            manager.StopTutorialItem(ItemId);
        }
    }
}
