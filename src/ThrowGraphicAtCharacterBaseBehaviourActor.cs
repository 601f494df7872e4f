/*
 * Throws graphics from an origin point at the base behaviour's target characters, one target per
 * throw, up to maxThrows per action. currentTargetIndex persists between actions, so successive
 * actions cycle through the targets. Before throwing, UpdateOffset may replace offsetToTarget for
 * the current turn; a non-zero offset aims beside the target. On each arrival the code runs the
 * final logic, raises the static OnGraphicEndedMoving with a flag telling whether the offset was
 * zero, and then destroys the graphic. LogicChain finishes the action once graphicsTravelling is
 * back to zero.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using ElmeNex.Core.Utils;
using UnityEngine;
using DG.Tweening;
using Core.Json.Levels.CharactersSerializer;
using ObnoNex.Game.WorldRepresentation;
using ObnoNex.Game.WorldRepresentation.Characters.Behaviours;

[RequireComponent(typeof(BaseBehaviour))]
public class ThrowGraphicAtCharacterBaseBehaviourActor : AbstractBaseBehaviourActor {

	public GameObject graphicPrefab;
	/// <summary>
	/// Each action makes at most this many throws, capped by the number of targets; 0 throws
	/// nothing.
	/// </summary>
	public int maxThrows = 1;
	[Header("Offset from the target position. Useful for missed shots")]
	public Vector3 offsetToTarget;
	public float placingSpeed = 10f;
	public AnimationCurve animCurve;
	public float timeBetweenSteps = 0.3f;
	public bool spawnGraphicsInSteps;
	public BaseBehaviour.FinalLogic onGraphicReachesLogic;
	public Transform originAnimTransform;
	public string shotAudioEvent = string.Empty;

	private List<Transform> targetTransforms;
	private int graphicsTravelling;
	private int currentTargetIndex;

	/// <summary>
	/// Static and shared by all instances, so listeners must check which target the event is about.
	/// </summary>
	public static Action<GameObject, Transform, bool> OnGraphicEndedMoving;

	/// <summary>
	/// turns, actions and parameters are parallel lists read by the same index, so actions and
	/// parameters need at least as many entries as turns.
	/// </summary>
	public List<int> turns;
    public List<Actions> actions;
    public List<Parameter> parameters;
  
    public enum Actions{SetOffset};

    [Serializable]
    public class Parameter{
        public float vector_x;
		public float vector_y;
		public float   vector_z;
       
       
    }

	protected override void Awake() {
		base.Awake();
		graphicsTravelling = 0;
		currentTargetIndex = 0;
		if (originAnimTransform == null) {
			originAnimTransform = transform;
		}
	}

	void OnDestroy () {
		StopAllCoroutines();
	}

	public override void DoAction () {
		base.DoAction();
		StartCoroutine(LogicChain());
	}

	public override void FinishAction() {
		base.FinishAction();
	}

        void UpdateOffset()
        {
            // Every entry whose turn equals the current TurnCount is applied, so a later matching
            // entry overwrites an earlier one.
            for (int i = 0; i < turns.Count; i++)
			{
				if (turns[i] == baseBehaviour.TurnCount)
				{
					switch (actions[i])
					{                   

						case Actions.SetOffset:
							{
								offsetToTarget = new Vector3(parameters[i].vector_x, parameters[i].vector_y, parameters[i].vector_z);                       
						}
							break;
					
					}
       
				}
        }
    }

	IEnumerator LogicChain () {
		if (waitForStableBoardToStart) { while (!Match3Manager.Instance.logic.IsBoardStable) { yield return null; } }
		
			UpdateOffset();
		

		GameObject graphic = null;
		int indexOffset = 0;
		targetTransforms = baseBehaviour.targetCharacters;
		graphicsTravelling = 0;
		for (int i = 0; i < targetTransforms.Count; i++) {
            if (maxThrows == i)
            {
                break;
            }
			
			// The index wraps against the target count at the end of each throw. It can only be
			// out of range when the target list has shrunk since the last action, for example
			// index 3 with 2 targets becomes 1.
			indexOffset = currentTargetIndex;
			if (indexOffset >= targetTransforms.Count) {
				indexOffset = currentTargetIndex % targetTransforms.Count;
			}
			graphic = SpawnGraphic();
			ThrowGraphic(graphic, targetTransforms[indexOffset]);
			// With 3 targets and maxThrows 1, successive actions hit targets 0, 1, 2, then 0
			// again.
			currentTargetIndex++;
			if (currentTargetIndex >= targetTransforms.Count) {
				currentTargetIndex = 0;
			}
			if (spawnGraphicsInSteps) {
				yield return new WaitForSeconds(timeBetweenSteps);
			}
		}
		// Waits until every OnComplete has decremented the counter, then one more frame before
		// finishing.
		while (graphicsTravelling > 0) {
			yield return null;
		}
		yield return null;
		FinishAction();
	}

	GameObject SpawnGraphic () {
		var res = Instantiate(graphicPrefab);
		// Graphics are parented under the effects pool rather than under this object.
		res.transform.SetParent(Match3Manager.Instance.fxPool);
		res.transform.position = originAnimTransform.position;
		return res;
	}

	void ThrowGraphic (GameObject graphic, Transform targetTransform) {
		graphicsTravelling++;

		AudioEventsBroadcaster.SendAudioEvent(shotAudioEvent, MasterSoundManager.EventOption.PLAY);

		// A non-zero offset is treated as a missed shot and aims at the target's position plus the
		// offset.
		graphic.transform.DOMove(GetTargetPosition(targetTransform, offsetToTarget != Vector3.zero), placingSpeed, false).SetEase(animCurve).SetSpeedBased().OnComplete(
			delegate {
				graphicsTravelling--;
				// The reset helper is looked up on each arrival and, when present, is pointed at
				// the BaseBehaviour under the target that was hit.
				var resetComponent = GetComponent<ResetTagetUICountBaseBehaviourHelper>();
	            if (resetComponent != null) {
                    resetComponent.targetBehaviour = targetTransform.GetComponentInChildren<BaseBehaviour>();
	            }
				baseBehaviour.FinalLogicChooser(onGraphicReachesLogic);
				if (OnGraphicEndedMoving != null) {
					// The flag is true when no offset was used, which listeners treat as a hit.
					OnGraphicEndedMoving(graphic, targetTransform, offsetToTarget == Vector3.zero);
				}
				// A ShotController in the graphic handles its own removal; otherwise the object is
				// destroyed directly.
				var shotController = graphic.GetComponentInChildren<ShotController>();
				if (shotController != null) {
					shotController.Destroy();
				} else {
					Destroy(graphic);
				}
			}
		);

		RaiseThrowGraphic(targetTransform);
	}

	Vector3 GetTargetPosition (Transform targetTransform, bool missedShot) {
		if (!missedShot) {
			Debug.Log("TIRO DIRECTO");
			return GetDirectPosition(targetTransform);
		} else {
			Debug.Log("TIRO FALLADO");
			return GetOffsetedPosition(targetTransform);
		}
	}

	Vector3 GetDirectPosition (Transform targetTransform) {
		return targetTransform.position;
	}

	Vector3 GetOffsetedPosition (Transform targetTransform) {
		return targetTransform.position + offsetToTarget;
	}
}
