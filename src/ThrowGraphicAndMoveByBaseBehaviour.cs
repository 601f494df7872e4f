/*
 * Sends a graphic along a curved path through each target piece, entering and leaving by board
 * positions taken from travelCoords, which are used round-robin. The final logic for a piece runs
 * as soon as the graphic comes within distanceFromTileToDoLogic of it, during the flight; the
 * graphic is destroyed only at the end of the path. graphicsFlyingCounter tracks paths in
 * progress, and LogicChain waits for it to reach zero before calling FinishAction.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using ElmeNex.Core.Utils;
using DG.Tweening;

[RequireComponent(typeof(SelectTargetsBaseBehaviourActor))]
[RequireComponent(typeof(BaseBehaviour))]
public class ThrowGraphicAndMoveByBaseBehaviour : AbstractBaseBehaviourActor {

	public GameObject graphicPrefab;
	public List<TravelNodes> travelCoords;

	public float moveSpeed = 10f;
	public AnimationCurve moveAnimCurve;
	public float timeBetweenSteps = 0.3f;
	public bool spawnTilesInSteps;
	public BaseBehaviour.FinalLogic onFakeTileReachesLogic;
	public float distanceFromTileToDoLogic = 1.3f;
	public bool enableInputEarly;
	public string movementAudioEvent;

	private List<AbstractBoardPiece> targetPieces;
	private int graphicsFlyingCounter;
	private int coordsCounter;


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

	IEnumerator LogicChain () {
		if (waitForStableBoardToStart) { while (!Match3Manager.Instance.logic.IsBoardStable) { yield return null; } }
		graphicsFlyingCounter = 0;
		coordsCounter = 0;
		targetPieces = baseBehaviour.targetPieces;
		
		// With no targets or no travel nodes nothing is launched, but the action still finishes.
		if (targetPieces.Count > 0 && travelCoords.Count > 0) {
			GameObject graphicObj = null;
			for (int i = 0; i < targetPieces.Count; i++) {
					graphicObj = SpawnGraphicPrefab();
					LaunchMovement(graphicObj, targetPieces[i], travelCoords[coordsCounter]);
				coordsCounter++;
				// The travel node index wraps, so 3 targets with 2 node sets use sets 0, 1, 0.
				if (coordsCounter >= travelCoords.Count) {
					coordsCounter = 0;
				}
				if (spawnTilesInSteps) {
					yield return new WaitForSeconds(timeBetweenSteps);
				}
			}
			// Input is re-enabled once all graphics are launched, before they finish flying.
			baseBehaviour.EnableInputEarly();
		}

		while (graphicsFlyingCounter > 0) {
			yield return null;
		}
		yield return null;
		FinishAction();
	}

	GameObject SpawnGraphicPrefab () {
		var res = Instantiate(graphicPrefab);
		return res;
	}

	void LaunchMovement (GameObject obj, AbstractBoardPiece targetPiece, TravelNodes travelNodes) {
		// Returns before incrementing the counter, so a skipped launch cannot leave LogicChain
		// waiting.
		if (obj == null || targetPiece == null) {
			return;
		}

		AudioEventsBroadcaster.SendAudioEvent(movementAudioEvent, MasterSoundManager.EventOption.PLAY);

		graphicsFlyingCounter++;
		List<Vector3> path = new List<Vector3>();
		var entryNode = travelNodes.GetEntryNodeBoardPosition();
		var exitNode = travelNodes.GetExitNodeBoardPosition();
		// Entry and exit points take the piece's z so the whole path stays in the piece's plane.
		var pieceEntry = new Vector3(entryNode.x, entryNode.y, targetPiece.transform.position.z);
		var pieceExit = new Vector3(exitNode.x, exitNode.y, targetPiece.transform.position.z);

		path.Add(pieceEntry);
		path.Add(targetPiece.transform.position);
		path.Add(pieceExit);

		// Placed on the entry point first so the path starts where the graphic is.
		obj.transform.position = pieceEntry;
		// CatmullRom passes smoothly through entry, piece and exit in that order, at moveSpeed
		// units per second.
		obj.transform.DOPath(path.ToArray(),
				moveSpeed, PathType.CatmullRom, PathMode.Full3D).
			SetEase(moveAnimCurve).
			SetSpeedBased().
			OnComplete(
				delegate {
					graphicsFlyingCounter--;
					Destroy(obj);
				}
		);

		RaiseThrowFakeTile(targetPiece);
		// A separate coroutine per graphic watches its distance to the piece.
		StartCoroutine(DoLogicWhenTileIsInRange(obj, targetPiece));
	}

	IEnumerator DoLogicWhenTileIsInRange (GameObject travellingObj, AbstractBoardPiece targetPiece) {
		// Waits one frame so the tween has begun moving the object.
		yield return null;
		// Polls once per frame until the graphic is within distanceFromTileToDoLogic of the piece;
		// with the default 1.3, the logic fires shortly before the path reaches the piece.
		while (Vector3.Distance(travellingObj.transform.position, targetPiece.transform.position) > distanceFromTileToDoLogic) {
			yield return null;
		}
		baseBehaviour.FinalLogicChooser(onFakeTileReachesLogic, targetPiece, travellingObj.transform);
	}
}
