/*
 * Drives one scene actor through its Animator and an optional HoloFxController, under an abstract
 * contract that CinematicActorProxy also implements.
 */
using DG.Tweening;
using UnityEngine;

namespace ObnoNex.Maps
{
	public class CinematicActor : CinematicActorAbstract
	{
		public Animator myAnimator;

		public HoloFxController fxController;

		private string sceneKey;

		/// <summary>
		/// The editor Reset fills only references left empty, searching this object and its
		/// children.
		/// </summary>
		private void Reset()
		{
			if (myAnimator == null)
			{
				myAnimator = GetComponentInChildren<Animator>();
			}
			if (fxController == null)
			{
				fxController = GetComponentInChildren<HoloFxController>();
			}
		}

		public override void AssignKey(string _key)
		{
			sceneKey = _key;
		}

		public override void CallToOnActionCompleted()
		{
			// Reports completion to CustomActionEnterMapListener with the key stored by AssignKey;
			// without an earlier AssignKey, that key is null.
			CustomActionEnterMapListener.CallOnActionCompleted(sceneKey);
		}

		public override void ActivateActor()
		{
			// The object is activated before the appear effect plays.
			gameObject.SetActive(true);
			if (fxController != null)
				fxController.PlayAppearEffect();
		}

		public override void DeactivateActor()
		{
			// With an effect controller, the object stays active until the disappear effect calls
			// back into Disable; without one, it is disabled at once.
			if (fxController != null)
				fxController.PlayDisappearEffect(Disable);
			else
				Disable();
		}

		public override void SetTrigger(string _trigger)
		{
			myAnimator.SetTrigger(_trigger);
		}

		public override void SetBool(string _bool, bool _value)
		{
			myAnimator.SetBool(_bool, _value);
		}

		public override Animator GetAnimator()
		{
			return myAnimator;
		}

		public override void ActorSendMessage(string _message)
		{
			SendMessage(_message);
		}

		private void Disable()
		{
			gameObject.SetActive(false);
		}

	}

	public abstract class CinematicActorAbstract : MonoBehaviour
	{
		public abstract void AssignKey(string _key);

		public abstract void CallToOnActionCompleted();

		public abstract void ActivateActor();

		public abstract void DeactivateActor();

		public abstract void SetTrigger(string _trigger);

		public abstract void SetBool(string _bool, bool _value);

		public abstract Animator GetAnimator();

		public abstract void ActorSendMessage(string _message);
	}
}
