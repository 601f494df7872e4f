/*
 * Opens the power-up-unlocked popup with popUpInfo as its only view. It reports not playing right
 * away, so nothing waits for that popup to close.
 */
using ElmeNex.Core.Utils;
using ObnoNex.UI.PopUps;
using ObnoNex.UI.Windows;

public class UIUnlockPowerUpTutorialItem : AbstractTutorialItem
{
    public PowerUpUnlockedInfo popUpInfo;

    public override void PlayTutorial()
    {
        LaunchInformativePopUp();
    }

    public override bool IsPlayingTutorial()
    { 
        // Always false, so the sequence does not wait for the popup.
        return false;
    }

    protected void LaunchInformativePopUp()
    {
        var viewConfig = new WindowViewConfiguration(new System.Collections.Generic.List<object>() { popUpInfo});
        WindowManager.Instance.NavigateTo(WindowId.PowerUpUnlockedPopup, viewConfig, NavigationActionPriority.ExecuteWhenReady);
    }
}
