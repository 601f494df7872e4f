/*
 * After a win on the farthest event level, when that level is a checkpoint with rewards and not
 * the chapter's last node, opens its chest on the map. It then shows the first reward list in a
 * rewards popup over a background popup. If another popup is open, it waits for a ready window
 * manager with no popup. Hiding the rewards popup closes the background popup and completes the
 * action.
 */
using System.Collections;
using System.Collections.Generic;
using Core.Json.Levels;
using ElmeNex.Core.Utils;
using ObnoNex.AppManager;
using ObnoNex.blackBoard;
using ObnoNex.Maps;
using ObnoNex.Maps.Bases.Abstract;
using ObnoNex.RewardsSystem;
using UnityEngine;

public class ShowCheckpointRewards : FlowAction
{
    bool rewardShown = false;
    AbstractLevelButton levelButton;
    /// <summary>
    /// Init replaces this with the blackboard level cast to EventLevel, which is null for any other
    /// level type; the condition checks for that.
    /// </summary>
    EventLevel eventLevel = new EventLevel();


    protected override void Init()
    {
        eventLevel = ObnoNex.blackBoard.BlackBoard.Instance.Level as EventLevel;
    }

    protected override IEnumerator CheckCondition(System.Action<bool> hasToRun)
    {
        // The last clause leaves out the final node: with 20 nodes, index 19 gives 19 + 1 == 20
        // and is skipped.
        hasToRun(Singleton<MapController>.Instance.isFarthestLevelBlackBoardCached
                 && Singleton<MapController>.Instance.cameFromGameBlackBoardCached
                 && Singleton<MapController>.Instance.isWinBlackboardCached
                 && eventLevel != null
                 && eventLevel.isCheckpoint
                 && eventLevel.rewards != null
                 && eventLevel.rewards.Count > 0
                 && eventLevel.index + 1 != Singleton<DordaTo>.Instance.configuration.progression.GetNodeCount(Singleton<DordaTo>.Instance.eventsController.CurrentEventChapterName));
        yield return null;
    }

    protected override void Action()
    {
        if (Singleton<WindowManager>.Instance.CurrentPopup == null)
        {
            ShowRewards();
        }
        else
        {
            WindowManager.Instance.OnStateChanged += WindowManagerStateChanged;
        }
    }

    void WindowManagerStateChanged(bool ready)
    {
        if (ready && Singleton<WindowManager>.Instance.CurrentPopup == null)
        {
            WindowManager.Instance.OnStateChanged -= WindowManagerStateChanged;
            ShowRewards();
        }
    }

    private void OnWindowHidden(Window window)
    {
        if (window.WindowId == WindowId.RewardsPopup)
        {
            Singleton<WindowManager>.Instance.OnWindowHidden -= OnWindowHidden;
            Singleton<WindowManager>.Instance.ClosePopup(WindowId.BackgroundPopup, NavigationActionPriority.ExecuteWhenReady);
            ActionCompleted();

        }
    }

    IEnumerator OpenChest()
    {
        //we add this delay to wait for the path preview to end before opening the chest
        yield return new WaitForSeconds(0.5f);
        levelButton = ObnoNex.Maps.MapController.Instance.pathDrawer.GetAbstractLevelButtonFromLevelIndex(eventLevel.index);
        EventCheckpointLevelButton chestButton = levelButton as EventCheckpointLevelButton;
        if (levelButton != null)
        {
            chestButton.OpenChest();
        }
    }

    private void ShowRewards()
    {
        StartCoroutine(StartCheckpointRewardProcess());      
    }

    IEnumerator StartCheckpointRewardProcess()
    {
        // The chest opens in parallel after its own half-second delay, while this process waits
        // one second before opening the popups.
        StartCoroutine(OpenChest());
        yield return new WaitForSeconds(1f);

        // Subscribed before navigating, so the rewards popup being hidden is caught.
        Singleton<WindowManager>.Instance.OnWindowHidden += OnWindowHidden;
        // Only the first reward list is shown; the popup gets the "checkpoint_reward" tag followed
        // by that list as its parameters.
        List<Reward> rewards = eventLevel.rewards[0];
        List<object> parameters = new List<object>();
        parameters.Add("checkpoint_reward");
        parameters.Add(rewards);
        Singleton<WindowManager>.Instance.NavigateTo(WindowId.BackgroundPopup);
        WindowViewConfiguration configuration = new WindowViewConfiguration(parameters);
        Singleton<WindowManager>.Instance.NavigateTo(WindowId.RewardsPopup, configuration);
    }
}
