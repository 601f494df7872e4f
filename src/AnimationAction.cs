/*
 * Starts an animation by sending the message named in methodToCall to the character's animator,
 * right away or after delayToStart. The action then finishes after a fixed time, when the layer-0
 * normalized time of the current state reaches a threshold, or when something calls
 * RaiseOnFinishAction. Settings live in editorData, which Deserialize rebuilds and InitData copies
 * into the base data field. Edits made after InitComponent therefore don't reach the running copy.
 */
using System.Collections.Generic;
using UnityEngine;
using ObnoNex.Utils;
using System;
using ElmeNex.Core.Utils;

public class AnimationAction : AbstractAction
{
    [Serializable]
    public class AnimationActionData : AbstractActionData
	{
		public enum AnimationType
		{
			ManualFinish = 0,
			AutoFinishByTime,
			AutoFinishByNormalizedTime
		}

        public AnimationType animType = AnimationType.ManualFinish;
		public string methodToCall = string.Empty;
        public float delayToStart = 0;

        public float normalizedTime = 1;
        public float timeToNextAction = 1;

        private int indexAnim = 0;

		public AnimationActionData()
		{

		}

		public AnimationActionData(AnimationActionData other) : base(other)
		{
			this.animType = other.animType;
			this.methodToCall = other.methodToCall;
			this.delayToStart = other.delayToStart;
			this.normalizedTime = other.normalizedTime;
			this.timeToNextAction = other.timeToNextAction;
			this.destroyAfterExecute = other.destroyAfterExecute;
		}

		public override void InitFlags ()
		{
			base.InitFlags ();
			needAnimator = true;
		}

		public override Dictionary<string,object> Serialize()
		{
			Dictionary<string,object> dict = base.Serialize ();

			dict.Add("animType",(int)this.animType);
			dict.Add("methodToCall",this.methodToCall);

			dict.Add("delayToStart",this.delayToStart);
			dict.Add("normalizedTime",this.normalizedTime);
			dict.Add("timeToNextAction",this.timeToNextAction);

			return dict;
		}

		public override void Deserialize(object jsonData)
		{
			base.Deserialize (jsonData);
			Dictionary<string,object> dict = (Dictionary<string,object>)jsonData;
			this.animType= (AnimationType)dict.TryGetValue("animType",0);
			this.methodToCall= dict.TryGetValue("methodToCall",string.Empty);

			this.delayToStart = dict.TryGetValue("delayToStart",0f);
			// A missing normalizedTime or timeToNextAction reads as 0, which makes the matching
			// auto-finish mode end on its first check.
			this.normalizedTime = dict.TryGetValue("normalizedTime",0f);
			this.timeToNextAction = dict.TryGetValue("timeToNextAction",0f);
		}
	}
	
	public AnimationActionData editorData = new AnimationActionData();

	/// <summary>
	/// Separate from the base class's private initiated field; true only once the animation message
	/// has been sent for the current run.
	/// </summary>
	private bool initiated = false;

	public AnimationActionData Data
	{
		get
		{
			return (AnimationActionData)data;
		}
	}

	protected bool AnimationInitiated
	{
		get
		{
			return initiated;
		}
	}

	#region implemented abstract members of AbstractAction

	public override void InitComponent()
	{
		base.InitComponent ();
	}

	public override void InitData ()
	{
		data = new AnimationActionData (editorData);
	}

	public override void OnEnter ()
	{
		base.OnEnter ();
		timer = 0;
		initiated = false;

        Action methodToCall = delegate
		{
			// Unity's null check skips the message if the component was destroyed while the delay
			// ran.
			if(this != null)
			{
				initiated = true;
				Character.Animator.SendMessage(Data.methodToCall);
			}
		};

		// Without a delay, the message is sent inside OnEnter, so OnUpdate can start measuring on
		// the next frame.
		if(Data.delayToStart > 0)
		{
			Singleton<StarWarsUtils>.Instance.DoAfterSeconds(Data.delayToStart,methodToCall);
		}else
		{
			methodToCall ();
		}	
	}

	public override string GetName ()
	{
		return base.GetName() + " (" + Data.methodToCall + ")";
	}

	private float timer = 0;

	public override void OnUpdate ()
	{
		base.OnUpdate ();
		// Nothing is measured during delayToStart because initiated is still false. ManualFinish
		// never finishes here and waits for an outside RaiseOnFinishAction.
		if(initiated)
		{
			if(Data.animType == AnimationActionData.AnimationType.AutoFinishByTime)
			{
				// Example: timeToNextAction 1.5 at 60 frames a second finishes after about 90
				// frames, counted from when the message was sent.
				timer += Time.deltaTime;
				if(timer >= Data.timeToNextAction)
				{
					FinishAnimation();
				}
			}else if(Data.animType == AnimationActionData.AnimationType.AutoFinishByNormalizedTime)
			{
				// With no character, animator or Unity Animator there is nothing to poll, so the
				// action finishes at once.
				if(Character != null && Character.Animator != null && Character.Animator.MyAnimator != null)
				{
					if(Character.Animator.MyAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime >= Data.normalizedTime)
					{
						FinishAnimation();
					}
				}else
				{
					FinishAnimation();
				}
			}
		}
	}
	public override void OnExit ()
	{
		base.OnExit ();
	}

	public override void DestroyComponent()
	{
		base.DestroyComponent ();
	}

	protected virtual void FinishAnimation()
	{
		RaiseOnFinishAction ();
	}

	public override Dictionary<string,object> Serialize()
	{
		Dictionary<string,object> myDict = new Dictionary<string, object>();
		// Wraps the data dictionary under the runtime type name.
		myDict.Add (GetType().Name,Data.Serialize ());
		return myDict;
	}

	public override void Deserialize(object jsonData)
	{
		// Rebuilds editorData only; InitData has to run afterwards for the running data to change.
		editorData = new AnimationActionData ();
		editorData.Deserialize (jsonData);
	}

	#endregion
}
