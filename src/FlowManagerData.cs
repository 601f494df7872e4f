using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The actions of a flow, in order (an asset the FlowManager reads on Init): each names the
/// FlowAction type, the prefab that holds it and where the flow jumps when it completes or its
/// condition is not met.
/// </summary>
public class FlowManagerData : ScriptableObject
{
	public List<ActionData> ActionData = new List<ActionData>();
}

/// <summary>
/// One action of a flow. Types are type names (Type.GetType); an empty jump type goes on in order
/// when the jump target is missing, and a null jump ends the flow.
/// </summary>
[Serializable]
public class ActionData
{
	public string type;
	public string prefabPath;
	public int actionID;
	/// <summary>
	/// Consecutive actions of the same non-empty group run together.
	/// </summary>
	public string group;
	public string ActionCompleted;
	public int ActionCompletedID;
	public string ConditionNotMet;
	public int ConditionNotMetID;
}

/// <summary>
/// How an action inserted at run time (FlowManager.InsertAction) continues: the action type it jumps
/// to when completed, when its condition is not met, and its group.
/// </summary>
public class FlowActionConfiguration
{
	public Type ActionCompleted { get; private set; }
	public Type ConditionNotMet { get; private set; }
	public string Group { get; private set; }

	public FlowActionConfiguration(Type actionCompleted, Type conditionNotMet, string group)
	{
		ActionCompleted = actionCompleted;
		ConditionNotMet = conditionNotMet;
		Group = group;
	}
}
