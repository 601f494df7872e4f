/*
 * Builds the event lose popup. During static configuration it draws the nodes of the current
 * checkpoint segment around the level just played and picks the reset message that fits the event
 * state. The node of the lost level is stored so SetNodeAnimation can play its Failed animation.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using ElmeNex.Core.Utils;
using ObnoNex.AppManager;
using ObnoNex.Utils;
using ObnoNex.blackBoard;

public class EventLosePopupWindowConfigurator : WindowViewConfigurator
{
    [Header("References")]
    public GameObject nodesParent;
    public Text description;

    private EventNodeUIController nodeToAnimate;

    protected internal override void StaticConfigure()
    {
        base.StaticConfigure();
        this.ShowProgression();
    }

    protected override void DynamicConfigure(WindowViewConfiguration conf)
    {
        base.DynamicConfigure(conf);
    }

    private void ShowProgression()
    {
        string chapterName = Singleton<DordaTo>.Instance.eventsController.CurrentEventChapterName;
        // LevelNumber is one-based, so subtracting one gives the zero-based index of the level
        // just lost. Example: LevelNumber 8 gives index 7, which is drawn as "Node 8" in the
        // Unlocked state.
        int numberOfTargetLevel = BlackBoard.Instance.LevelNumber - 1;
        List<int> currentCheckpointSegment = new List<int>();
        Core.Json.Levels.EventChapter abstractChapter = Core.Json.Levels.LevelDataController.GetAbstractChapter(chapterName) as Core.Json.Levels.EventChapter;

        if (abstractChapter != null)
        {
            currentCheckpointSegment = abstractChapter.GetCurrentCheckpointSegment(chapterName, numberOfTargetLevel);
        }

        // Same marking as the level-info popup: indexes below the lost level are Done, the lost
        // level is Unlocked and marked for animation, and later ones are Locked.
        for (int i = currentCheckpointSegment[0]; i < currentCheckpointSegment[1] + 1; i++)
        {
            GameObject node = Singleton<StarWarsUtils>.Instance.InstantiateAndSetAsChild(Singleton<DordaTo>.Instance.eventsController.nodeUI, this.nodesParent.transform, "Node " + (i + 1));

            EventNodeUIController nodeController = node.GetComponent<EventNodeUIController>();

            EventNodeState nodeState = EventNodeState.Locked;

            bool animate = false;

            if (i < numberOfTargetLevel)
            {
                nodeState = EventNodeState.Done;
            }
            if (i == numberOfTargetLevel)
            {
                this.nodeToAnimate = nodeController;

                nodeState = EventNodeState.Unlocked;

                animate = true;
            }
            if (i > numberOfTargetLevel)
            {
                nodeState = EventNodeState.Locked;
            }

            if (nodeController)
            {
                nodeController.SetState(i + 1, nodeState, animate);
            }
        }

        Core.Json.Levels.EventChapter eventChapter = Singleton<DordaTo>.Instance.eventsController.CurrentEventChapter;
        string eventName = Singleton<DordaTo>.Instance.eventsController.CurrentEventChapterName;
        // Message priority: an expired event pass comes first, then a segment starting at index 0
        // (progress goes back to the start), and otherwise a return to the last checkpoint.
        if (eventChapter.eventPass && !eventChapter.IsPassValid(eventName, UnbiasedTime.Instance.Now()))
        {
            this.description.text = Singleton<DordaTo>.Instance.localization.Get("reset_progress_timeup");
        }
        else if (currentCheckpointSegment[0] == 0)
        {
            this.description.text = Singleton<DordaTo>.Instance.localization.Get("reset_progress");
        }
        else
        {
            this.description.text = Singleton<DordaTo>.Instance.localization.Get("reset_progress_checkpoint");
        }
    }

    /// <summary>
    /// Turns the lost level's node, drawn as Unlocked, into its Failed animation.
    /// </summary>
    public void SetNodeAnimation()
    {
        if (this.nodeToAnimate != null)
        {
            this.nodeToAnimate.AnimateNode(EventNodeState.Failed);
        }
    }
}
