/*
 * Runs a sequence of FlowAction components built from FlowManagerData, one action or one parallel
 * group at a time. Init creates or reuses an object for each data entry and keeps them in
 * mapFlowActionsReference. ExecuteFlow copies that list into actionsToProcess, raises the
 * pre-check and start events, and starts stepping. Each step gathers the consecutive actions that
 * share the first one's group, evaluates them together, and waits until every one reports
 * completion or an unmet condition. The jump target of the last action to finish decides where the
 * flow continues. InsertAction splices extra actions in for one run, and ResetToInitialState
 * undoes those splices before the next run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DebugTools;
using UnityEngine;

public class FlowManager : MonoBehaviour
{
	public bool Initialized { get; private set; }

	public bool IsRunning { get; private set; }

	public event Action OnFlowPreChecks;

	public event Action OnFlowStarted;

	public event Action OnFlowCompleted;

	/// <summary>
	/// Must run before ExecuteFlow; with an empty reference list, ExecuteFlow raises
	/// OnFlowCompleted at once.
	/// </summary>
	public void Init(Action<string> analyticsCallback = null)
	{
		this.InitFromFlowManagerData(analyticsCallback);
		this.Initialized = true;
	}

	private void ResetToInitialState()
	{
		// Walks the children backwards and destroys every action that InsertAction cloned in, so
		// only the actions built by Init remain for the new run.
		for (int i = base.GetComponentsInChildren<FlowAction>().Length - 1; i >= 0; i--)
		{
			FlowAction flowAction = base.GetComponentsInChildren<FlowAction>()[i];
			if (flowAction.IsInserted)
			{
				UnityEngine.Object.Destroy(flowAction.gameObject);
			}
		}
		// Restores the jump targets that InsertAction overwrote on reference actions. The
		// dictionaries hold the values from before the first insertion, so several insertions
		// after the same action still restore the original.
		foreach (KeyValuePair<FlowAction, KeyValuePair<Type, int>> entry in this.originalCompletedJumps)
		{
			entry.Key.ActionWhenCompleted = entry.Value.Key;
			entry.Key.ActionWhenCompletedID = entry.Value.Value;
		}
		foreach (KeyValuePair<FlowAction, KeyValuePair<Type, int>> entry in this.originalConditionNotMetJumps)
		{
			entry.Key.ActionWhenConditionNotMet = entry.Value.Key;
			entry.Key.ActionWhenConditionNotMetID = entry.Value.Value;
		}
		this.originalCompletedJumps.Clear();
		this.originalConditionNotMetJumps.Clear();
		this.actionsToProcess.Clear();
		this.currentActionIndex = 0;
		// Each run starts from a fresh copy, so insertions into actionsToProcess never alter
		// mapFlowActionsReference.
		this.actionsToProcess = new List<FlowAction>(this.mapFlowActionsReference);
	}

	private void InitFromFlowManagerData(Action<string> analyticsCallback = null)
	{
		if (this.flowManagerData != null)
		{
			foreach (ActionData actionData in this.flowManagerData.ActionData)
			{
				GameObject gameObject = null;
				// Scans the whole override list without stopping, so when two overrides share the
				// entry's type, the later one is used instead of loading the prefab.
				foreach (FlowAction flowAction in this.overrideActionsList)
				{
					if (flowAction.GetType() == Type.GetType(actionData.type))
					{
						Debugger.LogWarning("Using override for action: " + flowAction.GetType(), LogColor.none, LogStyle.connected_to_server);
						gameObject = flowAction.gameObject;
					}
				}
				if (gameObject == null)
				{
					// Without an override, a new instance is created from the prefab at prefabPath
					// in a Resources folder.
					gameObject = UnityEngine.Object.Instantiate<GameObject>(Resources.Load(actionData.prefabPath) as GameObject);
				}
				FlowAction component = gameObject.GetComponent<FlowAction>();
				// Type names from the data are resolved with Type.GetType; a name that does not
				// resolve gives a null type.
				component.Configure(actionData.actionID, actionData.group, Type.GetType(actionData.ActionCompleted), actionData.ActionCompletedID, Type.GetType(actionData.ConditionNotMet), actionData.ConditionNotMetID, analyticsCallback);
				gameObject.transform.SetParent(base.gameObject.transform);
				this.mapFlowActionsReference.Add(component);
			}
		}
		else
		{
			Debugger.LogError("There is no flow manager data configured. Aborting", LogColor.none, LogStyle.connected_to_server);
		}
	}

	public void ExecuteFlow()
	{
		// Resetting first clears the previous run's insertions and index before OnFlowPreChecks
		// listeners run, so they can call InsertAction for this run.
		this.ResetToInitialState();
		if (this.OnFlowPreChecks != null)
		{
			this.OnFlowPreChecks();
		}
		if (this.OnFlowStarted != null)
		{
			this.OnFlowStarted();
		}
		this.IsRunning = true;
		this.CheckNextActions();
	}

	public void InsertAction(GameObject actionToInsert, Type referenceAction, FlowActionConfiguration configuration, bool insertAsCompleted = true, bool insertAsConditionNotMet = true)
	{
		// Only the first action of the referenceAction type is used as the anchor. With no match,
		// nothing is inserted and a warning is logged.
		bool hasReference = this.actionsToProcess.Any((FlowAction a) => a.GetComponent<FlowAction>().GetType() == referenceAction);
		if (hasReference)
		{
			FlowAction flowAction = this.actionsToProcess.Find((FlowAction a) => a.GetComponent<FlowAction>().GetType() == referenceAction);
			int referenceIndex = this.actionsToProcess.IndexOf(flowAction);
			// The new action goes directly after the first action of the reference type.
			int insertIndex = referenceIndex + 1;
			GameObject gameObject = UnityEngine.Object.Instantiate<GameObject>(actionToInsert);
			FlowAction component = gameObject.GetComponent<FlowAction>();
			component.MarkAsInserted();
			// Configured before it is added to actionsToProcess, so GenerateNewID compares only
			// against actions already in the flow.
			this.ConfigureAction(component, configuration);
			gameObject.transform.SetParent(base.transform);
			gameObject.transform.SetSiblingIndex(insertIndex);
			// Example: with [A, B, C] and A as reference, the clone goes to index 1, giving [A, X,
			// B, C].
			this.actionsToProcess.Insert(insertIndex, component);
			if (insertAsCompleted)
			{
				// The original jump is saved only the first time this action is rewired, which
				// keeps the pre-insert value for ResetToInitialState.
				if (!this.originalCompletedJumps.ContainsKey(flowAction))
				{
					this.originalCompletedJumps.Add(flowAction, new KeyValuePair<Type, int>(flowAction.ActionWhenCompleted, flowAction.ActionWhenCompletedID));
				}
				// Redirects the reference action so that finishing it jumps to the clone, matched
				// by its type and the ID just assigned.
				flowAction.ActionWhenCompleted = component.GetType();
				flowAction.ActionWhenCompletedID = component.ActionID;
			}
			if (insertAsConditionNotMet)
			{
				if (!this.originalConditionNotMetJumps.ContainsKey(flowAction))
				{
					this.originalConditionNotMetJumps.Add(flowAction, new KeyValuePair<Type, int>(flowAction.ActionWhenConditionNotMet, flowAction.ActionWhenConditionNotMetID));
				}
				flowAction.ActionWhenConditionNotMet = component.GetType();
				flowAction.ActionWhenConditionNotMetID = component.ActionID;
			}
			string message = "Inserting action: " + component.GetType() + " after: " + referenceAction + (insertAsCompleted ? ". After action is completed." : ". If condition not met.");
			Debugger.LogInfo(message, LogColor.none, LogStyle.connected_to_server);
		}
		else
		{
			Debugger.LogWarning("There is no: " + referenceAction + " in flow. Skipping insert action.", LogColor.none, LogStyle.connected_to_server);
		}
	}

	/// <summary>
	/// With a null configuration the action keeps its existing ID, group and jump targets.
	/// </summary>
	public void ConfigureAction(FlowAction action, FlowActionConfiguration configuration)
	{
		if (configuration != null)
		{
			action.ActionID = this.GenerateNewID();
			action.Group = configuration.Group;
			// A jump target is set only when an action of that type is already in the flow, and it
			// points at the first such action's ID.
			if (configuration.ActionCompleted != null && this.actionsToProcess.Any((FlowAction a) => a.GetComponent<FlowAction>().GetType() == configuration.ActionCompleted))
			{
				action.ActionWhenCompleted = configuration.ActionCompleted;
				action.ActionWhenCompletedID = this.actionsToProcess.Find((FlowAction a) => a.GetComponent<FlowAction>().GetType() == configuration.ActionCompleted).ActionID;
			}
			if (configuration.ConditionNotMet != null && this.actionsToProcess.Any((FlowAction a) => a.GetComponent<FlowAction>().GetType() == configuration.ConditionNotMet))
			{
				action.ActionWhenConditionNotMet = configuration.ConditionNotMet;
				action.ActionWhenConditionNotMetID = this.actionsToProcess.Find((FlowAction a) => a.GetComponent<FlowAction>().GetType() == configuration.ConditionNotMet).ActionID;
			}
		}
	}

	private void CheckNextActions()
	{
		if (this.currentActionIndex < this.actionsToProcess.Count)
		{
			this.actionsBatch.Clear();
			this.actionsBatch.Add(this.actionsToProcess[this.currentActionIndex]);
			// Following actions join the batch while their group equals the first one's and is not
			// empty. Example: groups ["a", "a", "", "b"] from index 0 give a batch of two and move
			// the index to 2. An action with an empty group always runs alone.
			string group = this.actionsToProcess[this.currentActionIndex].Group;
			for (int i = this.currentActionIndex + 1; i < this.actionsToProcess.Count; i++)
			{
				if (string.IsNullOrEmpty(this.actionsToProcess[i].Group) || this.actionsToProcess[i].Group != group)
				{
					break;
				}
				this.actionsBatch.Add(this.actionsToProcess[i]);
			}
			// The index now points past the batch; a jump chosen in OnActionLifeEnded may
			// overwrite it.
			this.currentActionIndex += this.actionsBatch.Count;
			this.ExecuteParallelBatch();
		}
		else
		{
			this.IsRunning = false;
			if (this.OnFlowCompleted != null)
			{
				this.OnFlowCompleted();
			}
		}
	}

	private void ExecuteParallelBatch()
	{
		// Iterates over a copy, so removals from actionsBatch by OnActionLifeEnded cannot disturb
		// this loop.
		List<FlowAction> list = new List<FlowAction>(this.actionsBatch);
		foreach (FlowAction action in list)
		{
			this.ExecuteAction(action);
		}
	}

	private void ExecuteAction(FlowAction action)
	{
		// Completion and an unmet condition go to the same handler, which receives the jump target
		// the action chose.
		action.OnActionCompleted += this.OnActionLifeEnded;
		action.OnConditionNotMet += this.OnActionLifeEnded;
		action.Evaluate();
	}

	private void OnActionLifeEnded(FlowAction action, Type actionToJump, int actionIDToJump)
	{
		// Unsubscribing here means each action reports once per evaluation and can be subscribed
		// again on a later run.
		action.OnActionCompleted -= this.OnActionLifeEnded;
		action.OnConditionNotMet -= this.OnActionLifeEnded;
		this.actionsBatch.Remove(action);
		// Only the last action of a batch to finish decides what happens next; the jump targets of
		// earlier ones are ignored.
		if (this.actionsBatch.Count == 0)
		{
			// A null jump ends the whole flow and raises OnFlowCompleted, even if actions remain
			// after the batch.
			if (actionToJump != null)
			{
				bool flag = this.actionsToProcess.Any((FlowAction a) => a.GetType() == actionToJump && a.ActionID == actionIDToJump);
				if (flag)
				{
					// Matching on both type and ActionID lets a jump move backwards and repeat
					// earlier actions.
					this.currentActionIndex = this.actionsToProcess.FindIndex((FlowAction a) => a.GetType() == actionToJump && a.ActionID == actionIDToJump);
					Debugger.LogInfo("Going in flow to: " + this.actionsToProcess[this.currentActionIndex].GetType(), LogColor.none, LogStyle.connected_to_server);
				}
				else
				{
					// When the target is missing, the index stays past the batch and the flow
					// continues in order.
					Debugger.LogError("There is no: " + actionToJump + " in flow. Skipping jump in flow.", LogColor.none, LogStyle.connected_to_server);
				}
				this.CheckNextActions();
			}
			else
			{
				this.IsRunning = false;
				if (this.OnFlowCompleted != null)
				{
					this.OnFlowCompleted();
				}
			}
		}
	}

	/// <summary>
	/// Draws random IDs until one is unused in actionsToProcess. Random.Range with int bounds
	/// excludes the maximum, so int.MaxValue is never returned.
	/// </summary>
	private int GenerateNewID()
	{
		int id;
		do
		{
			id = UnityEngine.Random.Range(int.MinValue, int.MaxValue);
		}
		while (this.actionsToProcess.Any((FlowAction a) => a.ActionID == id));
		return id;
	}

	public FlowManagerData flowManagerData;

	public List<FlowAction> overrideActionsList;

	private int currentActionIndex;

	private List<FlowAction> mapFlowActionsReference = new List<FlowAction>();

	private List<FlowAction> actionsToProcess = new List<FlowAction>();

	private List<FlowAction> actionsBatch = new List<FlowAction>();

	/// <summary>
	/// Maps each reference action rewired by InsertAction to its original completion jump type and
	/// ID.
	/// </summary>
	private Dictionary<FlowAction, KeyValuePair<Type, int>> originalCompletedJumps = new Dictionary<FlowAction, KeyValuePair<Type, int>>();

	private Dictionary<FlowAction, KeyValuePair<Type, int>> originalConditionNotMetJumps = new Dictionary<FlowAction, KeyValuePair<Type, int>>();
}
