/*
 * Window logic for the event level-info popup. Before the popup appears, it schedules the reward
 * audio event to be sent after timeToSendRewardAudioEvent seconds. Once the popup is shown, it
 * asks the EventLevelInfoPopupWindowConfigurator to animate the next-level node, so the animation
 * starts only when the window is visible.
 */
using UnityEngine;
using ObnoNex.AppManager;
using ObnoNex.blackBoard;
using ObnoNex.Utils;
using ElmeNex.Core.Utils;
using ObnoNex.UI.Windows;
using ObnoNex.UI.Planet;

public class EventLevelInfoPopupWindowLogic : StarWarsWindowLogic
{
    [SerializeField] protected string rewardsAudioEvent = "UI_RewardCards";
    [SerializeField] protected float timeToSendRewardAudioEvent = 0.5f;



    protected override void WindowPreShow(Window window, bool forward)
    {
        base.WindowPreShow(window, forward);

        Singleton<StarWarsUtils>.Instance.DoAfterSeconds(this.timeToSendRewardAudioEvent, () => {
            AudioEventsBroadcaster.SendAudioEvent(this.rewardsAudioEvent);
        });


    }

    protected override void WindowShown(Window window)
    {
        base.WindowShown(window);

        // The cast gives null for any other configurator type, and then no animation is triggered.
        EventLevelInfoPopupWindowConfigurator configurator = this.Window.WindowViewConfigurator as EventLevelInfoPopupWindowConfigurator;
        if(configurator != null)
        {
            configurator.SetNodeAnimation();
        }
    }


}
