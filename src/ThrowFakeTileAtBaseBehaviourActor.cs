/*
 * Throws a fake tile from an origin point at each target piece of the base behaviour, and runs a
 * chosen final logic on a piece when its tile lands. DoAction starts LogicChain, which may wait
 * for a stable board and then spawns and tweens one copy per target, either all at once or spaced
 * in time. fakeTilesTravelling counts tweens still in flight. It rises in ThrowTile and falls in
 * each tween's OnComplete, and LogicChain waits for it to reach zero before it may allow power-up
 * taps and calls FinishAction.
 */
using System.Collections;
using System.Collections.Generic;
using ElmeNex.Core.Utils;
using UnityEngine;
using DG.Tweening;
using ObnoNex.Game.Match3Engine.GameFlow;
using JsonFx.Json;
using ObnoNex.PowerUps.Abstract;
using ObnoNex.Utils;

[RequireComponent(typeof(BaseBehaviour))]
[RequireComponent(typeof(SelectTargetsBaseBehaviourActor))]
public class ThrowFakeTileAtBaseBehaviourActor : AbstractBaseBehaviourActor {

	public float placingSpeed = 10f;
	public float timeBetweenSteps = 0.3f;
	public string fakeTileRendererName;
	public GameObject trailFakeTilePrefab;
	public GameObject effectAfterSpawnPrefab;
	public AnimationCurve animCurve;
	public bool spawnTilesInSteps;
	public BaseBehaviour.FinalLogic onFakeTileReachesLogic;
	public Transform originAnimTransform;
	public float timeToDestroyFakeTile;
	public string customLayerFakeTile;
	public bool unlockPUPUse;

	private List<AbstractBoardPiece> targetPieces;
	private int fakeTilesTravelling;
	private GameObject fakeTileRendererGo;

	protected override void Awake() {
		base.Awake();
		// The prefab is loaded once by resource name and then used as the template for every copy
		// thrown.
		fakeTileRendererGo = Resources.Load(fakeTileRendererName) as GameObject;
		// With no origin set, tiles start from this object's own position.
		if (originAnimTransform == null) {
			originAnimTransform = transform;
		}
	}

	void OnDestroy () {
		// Stops a LogicChain still in progress so it does not reach FinishAction after this object
		// is gone.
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
		Debug.Log("<color=yellow>throwing fake tiles</color>");
		GameObject fakeTile = null;
		targetPieces = baseBehaviour.targetPieces;
		// Reset on each run so the wait below counts only this run's tiles.
		fakeTilesTravelling = 0;
		for (int i = 0; i < targetPieces.Count; i++) {
			fakeTile = SpawnFakeTile();
			ThrowTile(fakeTile, targetPieces[i]);
			// When stepping is off, every tile is launched in the same frame.
			if (spawnTilesInSteps) {
				yield return new WaitForSeconds(timeBetweenSteps);
			}
		}
		// Waits until every tween's OnComplete has decremented the counter, meaning all tiles have
		// landed.
		while (fakeTilesTravelling > 0) {
			yield return null;
		}
		yield return null;
		if (unlockPUPUse) {
			CommonPowerUp.CanTapOnPUP = true;
		}
		FinishAction();
	}

	GameObject SpawnFakeTile () {
		var positionOriginOnScreen = Vector3.zero;
		var positionOnWorld = Vector3.zero;
		// The origin as seen by the middle-ground camera is turned into a screen point and then
		// back into world space for the orthographic camera. The tile therefore appears at the
		// same spot on screen, and z is flattened to 0.
		positionOriginOnScreen = SWGame.Instance.worldMiddleGroundCamera.WorldToScreenPoint(originAnimTransform.position);
		positionOnWorld = SWGame.Instance.ortographicCamera.ScreenToWorldPoint(positionOriginOnScreen);
		positionOnWorld.z = 0f;
		return CopyTile(fakeTileRendererGo, positionOnWorld);
	}

	GameObject CopyTile (GameObject _fakeTilePrefab, Vector3 _worldOriginPosition) {
		GameObject res = null;
		SpriteRenderer spriteComponent = _fakeTilePrefab.GetComponent<SpriteRenderer>();
		// A template with a sprite is copied through SpriteUtils; otherwise the whole prefab is
		// instantiated. Because that clone has no parent, the template's lossyScale is used as its
		// local scale.
		if (spriteComponent != null && spriteComponent.sprite != null) {
			SpriteRenderer tempCopy = SpriteUtils.Instance.CopyTile(spriteComponent.sprite, fakeTileRendererGo.transform, _worldOriginPosition);
			res = tempCopy.gameObject;
		} else {
			res = Instantiate<GameObject>(fakeTileRendererGo);
			res.name = "Copy of " + fakeTileRendererGo.name;
			res.transform.localScale = fakeTileRendererGo.transform.lossyScale;
			res.transform.position = _worldOriginPosition;
			res.transform.rotation = fakeTileRendererGo.transform.rotation;
		}

		// An empty custom layer keeps the template's layer; otherwise the copy and all its
		// children are moved to the named layer.
		if (string.IsNullOrEmpty(customLayerFakeTile)) {
            res.layer = fakeTileRendererGo.layer;
        } else {
            StarWarsUtils.Instance.ChangeLayerToChildren(res.transform, LayerMask.NameToLayer(customLayerFakeTile));
        }

		if (trailFakeTilePrefab != null) {
			var trail = Instantiate(trailFakeTilePrefab);
			// Parented first, so the zero localPosition puts the trail on the tile.
			trail.transform.parent = res.transform;
			trail.transform.localPosition = Vector3.zero;
			// The trail takes the tile's layer so it is drawn alongside it.
			trail.layer = res.layer;
		}

		return res;
	}

	void ThrowTile (GameObject fakeTile, AbstractBoardPiece targetPiece) {
		// Counted before the tween starts, so LogicChain never sees zero while this tile is still
		// moving.
		fakeTilesTravelling++;
		// SetSpeedBased makes placingSpeed a speed in units per second, so far targets take longer
		// to reach.
		fakeTile.transform.DOMove(targetPiece.transform.position, placingSpeed, false).SetEase(animCurve).SetSpeedBased().OnComplete(
			delegate {
				fakeTilesTravelling--;
				// The final logic runs per piece on arrival, and the fake tile then lingers for
				// timeToDestroyFakeTile seconds.
				baseBehaviour.FinalLogicChooser(onFakeTileReachesLogic, targetPiece);
				if (effectAfterSpawnPrefab != null) {
					var effect = Instantiate(effectAfterSpawnPrefab);
					effect.transform.position = fakeTile.transform.position;
					Destroy(effect, 2f);
				}
				Destroy(fakeTile, timeToDestroyFakeTile);
			}
		);

		// The throw event is raised at launch, before the tile arrives.
		RaiseThrowFakeTile(targetPiece);
	}
}
