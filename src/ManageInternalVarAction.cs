/*
 * Keeps a float that InitData seeds from initialVal and each OnEnter advances by operation,
 * raising the finish event when it equals finalVal; OnEnter then invokes OnFinishAction directly
 * as well.
 */
using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;
using ObnoNex.Utils;
using System;

public class ManageInternalVarAction : AbstractAction
{
	
	public ManageInternalVarActionData editorData;
	/// <summary>
	/// Persists across repeated OnEnter calls; only InitData resets it.
	/// </summary>
	private float value;

	protected ManageInternalVarActionData Data {
		get => (ManageInternalVarActionData)data;
	}

	/// <summary>
	/// editorData has no initializer, so Deserialize or the inspector must have filled it before
	/// this copy.
	/// </summary>
	public override void InitData (){
		data  = new ManageInternalVarActionData(editorData);
		
		value = Data.initialVal;
	}

	public override void OnEnter (){
		base.OnEnter();
		ManageVal();
		
		if(OnFinishAction != null)
			OnFinishAction();
	}

	private void ManageVal(){
		value += Data.operation;
		// Exact float equality: initialVal 0, operation 1, finalVal 3 matches on the third
		// OnEnter, while a step that never lands on finalVal never matches.
		if(value == Data.finalVal){
			RaiseOnFinishAction();
		}
	}

	public override Dictionary<string, object> Serialize ()
	{
		return  new Dictionary<string, object> {{
	 			GetType ().Name,
	 			data.Serialize ()
	 		}};
	}

	public override void Deserialize (object jsonData)
	{
		editorData = new ManageInternalVarActionData();
		editorData.Deserialize(jsonData);
	}

	

	[System.Serializable]
	public class ManageInternalVarActionData:AbstractAction.AbstractActionData{
		public float initialVal;
		public float operation;
		public float finalVal;
		
		public ManageInternalVarActionData():base(){
		}

		public ManageInternalVarActionData(ManageInternalVarActionData other):base(other){
			initialVal = other.initialVal;
			operation = other.operation;
			finalVal = other.finalVal;
		}

		public override Dictionary<string, object> Serialize ()
		{
			Dictionary<string, object> result = base.Serialize();
			result.Add("initialVal", initialVal);
			result.Add("operation", operation);
			result.Add("finalVal", finalVal);
			return result;
		}

		public override void Deserialize (object actionSerializer)
		{
			base.Deserialize(actionSerializer);
			Dictionary<string, object>  serializeObject = (Dictionary<string, object> ) actionSerializer;
			// Missing entries become 0.
			initialVal = StarWarsUtils.TryGetValue<float>(serializeObject, "initialVal",0);
			operation = StarWarsUtils.TryGetValue<float>(serializeObject, "operation",0);
			finalVal = StarWarsUtils.TryGetValue<float>(serializeObject, "finalVal",0);
		}
	}
}
