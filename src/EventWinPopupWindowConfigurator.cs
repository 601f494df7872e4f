/*
 * Builds the row of event nodes for the win popup during static configuration, and plays the
 * highlight later. ShowProgression takes the reached node from progression and asks the event
 * chapter for the checkpoint segment that contains it. It then creates one node per index in that
 * segment and marks each one done, unlocked or locked. The unlocked node is kept so that
 * SetNodeAnimation, which the win window logic calls once the popup is shown, can play its Done
 * animation.
 */
using System.Collections.Generic;
using Core.Json.Levels;
using ElmeNex.Core.Utils;
using ObnoNex.AppManager;
using ObnoNex.Utils;
using UnityEngine;

public class EventWinPopupWindowConfigurator : WindowViewConfigurator
{
	[Header("References")]
	public GameObject nodesParent;

	private EventNodeUIController nodeToAnimate;

	protected internal override void StaticConfigure()
	{
		base.StaticConfigure();
		ShowProgression();
	}

	private void ShowProgression()
	{
		var currentEventChapterName = DordaTo.Instance.eventsController.CurrentEventChapterName;
		// Next level minus one gives the zero-based index of the node just reached; for example, a
		// next level of 5 gives currentNode 4.
		var currentNode = DordaTo.Instance.memoryCard.GetProgression.GetNextLevelFromChapter(DordaTo.Instance.eventsController.CurrentEventChapterName) - 1;
		var nodesCount = DordaTo.Instance.configuration.progression.GetNodeCount(DordaTo.Instance.eventsController.CurrentEventChapterName);
		// True when the level just played is the chapter's last node; in that case the highlighted
		// node moves one place to the right.
		var lastLevelOfChapter = ObnoNex.blackBoard.BlackBoard.Instance.LevelNumber == nodesCount;

		// The loop reads elements 0 and 1 as the first and last index, both inclusive, and the
		// list is filled only when the chapter is an EventChapter.
		var checkpointSegment = new List<int>();
		if (LevelDataController.GetAbstractChapter(currentEventChapterName) is EventChapter eventChapter)
		{
			checkpointSegment = eventChapter.GetCurrentCheckpointSegment(currentEventChapterName, currentNode);
		}

		for (int i = checkpointSegment[0]; i < checkpointSegment[1] + 1; i++)
		{
			// Nodes are named and numbered one-based, so index 0 becomes "Node 1".
			var nodeUI = Singleton<StarWarsUtils>.Instance.InstantiateAndSetAsChild(DordaTo.Instance.eventsController.nodeUI, nodesParent.transform, "Node " + (i + 1));
			var nodeUIController = nodeUI.GetComponent<EventNodeUIController>();
            
			var nodeState = EventNodeState.Locked;
			var isBigger = false;
			
			// With currentNode 4, the last-level case marks 0–4 done and 5 unlocked; otherwise 0–3
			// are done and 4 is unlocked. The final branch of each chain covers the remaining
			// indexes, so every node ends up with a state.
			if (lastLevelOfChapter)
			{
				if (i < currentNode + 1)
				{
					nodeState = EventNodeState.Done;
				}
				else if (i == currentNode + 1)
				{
					nodeState = EventNodeState.Unlocked;
					nodeToAnimate = nodeUIController;
					isBigger = true;
				}
				else if (i > currentNode) 
				{
					nodeState = EventNodeState.Locked;
				}
			}
			else
			{
				if (i < currentNode)
				{
					nodeState = EventNodeState.Done;
				}
				else if (i == currentNode)
				{
					nodeState = EventNodeState.Unlocked;
					nodeToAnimate = nodeUIController;
					isBigger = true;
				}
				else if (i > currentNode) 
				{
					nodeState = EventNodeState.Locked;
				}
			}

			// A prefab without the controller still creates the node, but its state is left unset.
			if (!nodeUIController) continue;
			nodeUIController.SetState(i + 1, nodeState, isBigger);
		}
	}

	public void SetNodeAnimation()
	{
		// Stays null when no index in the segment reached an unlocked branch.
		if (nodeToAnimate != null)
		{
			nodeToAnimate.AnimateNode(EventNodeState.Done);
		}
	}
}
