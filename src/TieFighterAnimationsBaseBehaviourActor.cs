/*
 * Drives the Animator and audio of a character that shooting graphics can hit. Each DoAction
 * toggles between the Exit and Enter triggers. The action finishes only when the matching
 * animation-end callback, OnExitEnded or OnEnterEnded, arrives while currentState still matches.
 * It also listens to ThrowGraphicAtCharacterBaseBehaviourActor.OnGraphicEndedMoving and plays a
 * hit (or die) animation or an evade animation when a graphic aimed at its parent transform lands.
 * OnHit and OnDie spawn particles under hitPosition.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Core.Json.Levels.CharactersSerializer;
using Core.Json.Levels;
using ObnoNex.Utils;

public class TieFighterAnimationsBaseBehaviourActor : AbstractBaseBehaviourActor {

	public Animator myAnimator;
	public Transform hitPosition;
	public GameObject hitParticle;
	public GameObject smokeParticle;
	public bool dieOnHit;

	public string evadeAudioEvent = "TieFighterFlyBy";
	public string flyAudioEvent = "TieFighterFlyLoop";
	public string hitAudioEvent = string.Empty;
	public string shotAudioEvent = "TieFighterShot";
	public string destroyAudioEvent = "TieFighterDestroyed";
	public string destroyTileAudioEvent = "TieFighterDestroysTile";
	public string explosionLayoutAudioEvent = "TieFighterExplosionLayout";

	/// <summary>
	/// Starts as Enter, the enum's first member, so the first DoAction plays Exit.
	/// </summary>
	private AnimationState currentState;

	public override void InitComponent(AbstractCharacterSerializer jsonData, int boardNumber) {
		// Subscribed here and removed in OnDestroy.
		ThrowGraphicAtCharacterBaseBehaviourActor.OnGraphicEndedMoving += HandleOnGraphicEndedMoving;

		InitializeAnim();
	}

	void InitializeAnim () {
		AudioEventsBroadcaster.SendAudioEvent(flyAudioEvent, MasterSoundManager.EventOption.PLAY);		
		// "Anim Alt" is set true when the behaviour's position is even, so neighbouring characters
		// use different animation variants.
		bool isOdd = (baseBehaviour.position % 2 == 0);
		myAnimator.SetBool("Anim Alt", isOdd);
	}

	void HandleOnGraphicEndedMoving (GameObject graphic, Transform target, bool noOffset) {
		// The shooter passes the character's transform, which is this component's parent; events
		// about other characters are ignored.
		if (target != transform.parent) {
			return;
		}
		// True means the shot had no offset, so it hits; otherwise the character evades.
		if (noOffset) {
			LaunchHitAnim();
		} else {
			LaunchEvadeAnim();
		}
	}

	void OnDestroy () {
		AudioEventsBroadcaster.SendAudioEvent(flyAudioEvent, MasterSoundManager.EventOption.STOP);
		StopAllCoroutines();
		ThrowGraphicAtCharacterBaseBehaviourActor.OnGraphicEndedMoving -= HandleOnGraphicEndedMoving;
	}

	public override void DoAction () {
		base.DoAction();
		StartCoroutine(LogicChain());
	}

	public override void FinishAction () {
		base.FinishAction();
	}

	/// <summary>
	/// LogicChain never calls FinishAction itself; the action ends through OnExitEnded or
	/// OnEnterEnded.
	/// </summary>
	IEnumerator LogicChain () {
		if (waitForStableBoardToStart) { while (!Match3Manager.Instance.logic.IsBoardStable) { yield return null; } }
		
		if (currentState == AnimationState.Exit) {
			currentState = AnimationState.Enter;
			LaunchEnterAnim();
			Debug.Log("LaunchEnterAnim");
		} else if (currentState == AnimationState.Enter) {
			currentState = AnimationState.Exit;
			LaunchExitAnim();
			Debug.Log("LaunchExitAnim");
		}
	}

	protected void LaunchExitAnim () {
		myAnimator.SetTrigger("Exit");
		// The shot and explosion sounds are delayed 0.75 s and 0.8 s after the Exit trigger.
		StarWarsUtils.Instance.DoAfterSeconds(0.75f, delegate () {
			AudioEventsBroadcaster.SendAudioEvent(shotAudioEvent, MasterSoundManager.EventOption.PLAY);
		});
		StarWarsUtils.Instance.DoAfterSeconds(0.8f, delegate () {
			AudioEventsBroadcaster.SendAudioEvent(explosionLayoutAudioEvent, MasterSoundManager.EventOption.PLAY);
		});
	}

	protected void LaunchEnterAnim () {
		myAnimator.SetTrigger("Enter");
	}

	public void LaunchEvadeAnim () {
		myAnimator.SetTrigger("Evade");
		AudioEventsBroadcaster.SendAudioEvent(evadeAudioEvent, MasterSoundManager.EventOption.PLAY);
	}

	public void LaunchHitAnim () {
		// With dieOnHit set, a hit plays Die instead of Hit.
		if (!dieOnHit) {
			myAnimator.SetTrigger("Hit");
		} else {
			LaunchDieAnim();
		}
		// The hit sound plays in both cases.
		AudioEventsBroadcaster.SendAudioEvent(hitAudioEvent, MasterSoundManager.EventOption.PLAY);
	}

	public void LaunchDieAnim () {
		myAnimator.SetTrigger("Die");
		AudioEventsBroadcaster.SendAudioEvent(destroyAudioEvent, MasterSoundManager.EventOption.PLAY);
	}

	public void OnExitEnded () {
		// An Exit-end callback that arrives while the state is Enter does not finish the action.
		if (currentState == AnimationState.Exit) {
			FinishAction();
		}
	}

	public void OnEnterEnded () {
		if (currentState == AnimationState.Enter) {
			FinishAction();
		}
	}

	public void OnHit () {
		var particle = Instantiate(hitParticle).GetComponentInChildren<ParticleSystem>();
		particle.transform.SetParent(hitPosition);
		// The hit particle sits at a fixed local offset from hitPosition and takes its layer so it
		// renders with it.
		particle.transform.localPosition = new Vector3(1, -1.2f, 0);
		particle.gameObject.layer = hitPosition.gameObject.layer;
		particle.Play(true);
	}

	public void OnDie () {
		var particle = Instantiate(smokeParticle).GetComponentInChildren<ParticleSystem>();
		particle.transform.SetParent(hitPosition);
		particle.transform.localPosition = Vector3.zero;
		particle.gameObject.layer = hitPosition.gameObject.layer;
		particle.Play(true);
	}

	public void HandleOnWin () {
		// Plays Exit without changing currentState, so OnExitEnded finishes an action only if the
		// state was already Exit.
		LaunchExitAnim();
	}

	enum AnimationState {
		Enter, Exit
    }
}
