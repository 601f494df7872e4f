/*
 * Stands in for an actor whose instance is loaded later. It listens to CinematicActorsLoader's
 * static event, keeps the CinematicActor found on the instance announced for this proxy, and
 * forwards each contract call to it. Until then, each call logs an error and does nothing, and
 * GetAnimator returns null.
 */
using UnityEngine;

namespace ObnoNex.Maps
{
	public class CinematicActorProxy : CinematicActorAbstract
	{
		private CinematicActor actorInstance;

		private void Awake()
		{
			// The event is static, so subscribing in Awake and removing the handler in OnDestroy
			// stops destroyed proxies from receiving it.
			CinematicActorsLoader.OnActorLoadedStatic += HandleOnActorLoaded;
		}

		private void OnDestroy()
		{
			CinematicActorsLoader.OnActorLoadedStatic -= HandleOnActorLoaded;
		}

		private void HandleOnActorLoaded(CinematicActorProxy _proxy, GameObject _actorInstance)
		{
			// Every proxy receives each load, so only the proxy named in the event binds.
			// GetComponentInChildren also checks the loaded root itself. A later load for the same
			// proxy replaces the reference, and a load with no CinematicActor sets it to null.
			if (_proxy == this)
				actorInstance = _actorInstance.GetComponentInChildren<CinematicActor>();
		}

		public override void AssignKey(string _key)
		{
			if (actorInstance == null)
			{
				Debug.LogError("[CinematicActorProxy] AssignKey " + " Actor not yet loaded. " + name);
				return;
			}
			actorInstance.AssignKey(_key);
		}

		public override void CallToOnActionCompleted()
		{
			if (actorInstance == null)
			{
				Debug.LogError("[CinematicActorProxy] CallToOnActionCompleted" + " Actor not yet loaded. " + name);
				return;
			}
			actorInstance.CallToOnActionCompleted();
		}

		public override void ActivateActor()
		{
			if (actorInstance == null)
			{
				Debug.LogError("[CinematicActorProxy] " + "ActivateActor" + " Actor not yet loaded. " + name);
				return;
			}
			actorInstance.ActivateActor();
		}

		public override void DeactivateActor()
		{
			if (actorInstance == null)
			{
				Debug.LogError("[CinematicActorProxy] " + "DeactivateActor" + " Actor not yet loaded. " + name);
				return;
			}
			actorInstance.DeactivateActor();
		}

		public override void SetTrigger(string _trigger)
		{
			if (actorInstance == null)
			{
				Debug.LogError("[CinematicActorProxy] " + "SetTrigger" + " Actor not yet loaded. " + name);
				return;
			}
			actorInstance.SetTrigger(_trigger);
		}

		public override void SetBool(string _bool, bool _value)
		{
			if (actorInstance == null)
			{
				Debug.LogError("[CinematicActorProxy] " + "SetBool" + " Actor not yet loaded. " + name);
				return;
			}
			actorInstance.SetBool(_bool, _value);
		}

		public override Animator GetAnimator()
		{
			if (actorInstance == null)
			{
				Debug.LogError("[CinematicActorProxy] " + "GetAnimator" + " Actor not yet loaded. " + name);
				return null;
			}
			return actorInstance.GetAnimator();
		}

		public override void ActorSendMessage(string _message)
		{
			if (actorInstance == null)
			{
				Debug.LogError("[CinematicActorProxy] " + "ActorSendMessage" + " Actor not yet loaded. " + name);
				return;
			}
			actorInstance.ActorSendMessage(_message);
		}
	}
}
