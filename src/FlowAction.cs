/*
 * Base class for one step in a flow of actions, hosted on a GameObject. Configure sets the step's
 * ID and group, the follow-up action types and IDs for both outcomes, and an optional analytics
 * callback. Evaluate then calls Init and starts the subclass's CheckCondition coroutine. A true
 * answer calls Action, and a false one raises OnConditionNotMet with the matching follow-up.
 * Subclasses call ActionCompleted when their work ends, which raises OnActionCompleted with the
 * completion follow-up type and ID. Each stage is logged and passed to the analytics callback when
 * one is set.
 */
using System;
using System.Collections;
using UnityEngine;

using ElmeNex.Core.Utils;

using DebugTools;

public abstract class FlowAction : MonoBehaviour {
    public int ActionID { get; set; }
	public string Group { get; set; } 
	public Type ActionWhenCompleted { get; set; }
	public int ActionWhenCompletedID { get; set; }
	public Type ActionWhenConditionNotMet { get; set; }
	public int ActionWhenConditionNotMetID { get; set; }
	public bool IsInserted { get; private set; }
	public event Action<FlowAction, Type, int> OnActionCompleted;
	public event Action<FlowAction, Type, int> OnConditionNotMet;
	private Action<string> analyticsCallback;

	protected abstract void Init();
	/// <summary>
	/// Subclasses give their decision by invoking hasToRun; if they never call it, neither Action
	/// nor ConditionNotMet runs.
	/// </summary>
	protected abstract IEnumerator CheckCondition(Action<bool> hasToRun);
	protected abstract void Action();

	public void Configure(int actionID, string group, Type actionWhenCompleted, int actionWhenCompletedID, Type actionWhenConditionNotMet, int actionWhenConditionNotMetID, Action<string> analyticsCallback) {
		ActionID = actionID;
		Group = group;
		ActionWhenCompleted = actionWhenCompleted;
		ActionWhenCompletedID = actionWhenCompletedID;
		ActionWhenConditionNotMet = actionWhenConditionNotMet;
		ActionWhenConditionNotMetID = actionWhenConditionNotMetID;
		this.analyticsCallback = analyticsCallback;
	}
	public void MarkAsInserted()
	{
		// Renames the host object with a prefix, so a ShowRate step becomes "[I] ShowRate".
		this.gameObject.name = "[I] " + GetType().Name;
		IsInserted = true;
	}
	public void Evaluate() {
		string evaluatingActionAnalytics = "Evaluating MapAction: " + this.GetType();
		Debugger.LogVerbose(evaluatingActionAnalytics, default(LogColor), default(LogStyle));
		if(analyticsCallback != null)
		{
			analyticsCallback(evaluatingActionAnalytics);
		}
		Init();
		// StartCoroutine runs the coroutine up to its first yield at once, so a subclass that
		// calls hasToRun before yielding runs Action inside this call.
		StartCoroutine(CheckCondition((hasToRun) => {
			if(hasToRun)
			{
				string actionAnalyticsData = "MapAction: " + this.GetType() + " condition TRUE. Executing action.";
				Debugger.LogDebug(actionAnalyticsData, default(LogColor), default(LogStyle));
				if(analyticsCallback != null)
				{
					analyticsCallback(actionAnalyticsData);
				}
				Action();
			}
			else
			{
				ConditionNotMet();
			}
		}));
	}

	/// <summary>
	/// No completed state is kept, so calling this twice raises OnActionCompleted twice.
	/// </summary>
	protected void ActionCompleted() {
		string actionCompletedAnalytics = "MapAction: " + this.GetType() + " Action completed.";
		Debugger.LogDebug(actionCompletedAnalytics, default(LogColor), default(LogStyle));
		if(analyticsCallback != null)
		{
			analyticsCallback(actionCompletedAnalytics);
		}
		if (OnActionCompleted != null)
		{
			OnActionCompleted (this, ActionWhenCompleted, ActionWhenCompletedID);
		}
	}

	private void ConditionNotMet() {
		string conditionNotMetAnalytics = "MapAction: " + this.GetType() + " condition FALSE. Condition not met.";
		Debugger.LogDebug(conditionNotMetAnalytics, default(LogColor), default(LogStyle));
		if(analyticsCallback != null)
		{
			analyticsCallback(conditionNotMetAnalytics);
		}
		if (OnConditionNotMet != null)
		{
			OnConditionNotMet (this, ActionWhenConditionNotMet, ActionWhenConditionNotMetID);
		}
	}

}
