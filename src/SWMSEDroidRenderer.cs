/*
 * Renders a droid tile on top of SWNormalRenderer. Init moves the renderer under a shared "Tiles
 * Renderers Folder" beside the tile and places it by converting the board piece's position into
 * the layer camera's world space. Init also hooks the board's tile-swap events. While the user
 * swaps a tile this renderer belongs to, a coroutine makes it follow the tile's own transform for
 * up to timeOut seconds, and 0.2 seconds after the swap returns that coroutine is stopped. DoMove,
 * DoRotate and DoShakeEffect animate the renderer or its model with DOTween, and OnDestroy unhooks
 * the events.
 */
using System.Collections;
using DG.Tweening;
using ElmeNex.Core.Utils;
using ObnoNex.Utils;
using ObnoNex.Game.Match3Engine.Tiles.Renderers;
using UnityEngine;

public class SWMSEDroidRenderer : SWNormalRenderer
{
  public GameObject hitPrefab;
  public Transform model;
  private Camera myCamera;
  private AbstractTile myTile;
  private Vector3 intendedPosition;
  private Vector3 startPosition;
  /// <summary>
  /// Written by DoRotate on every call.
  /// </summary>
  private Vector2 lastDirection;
  private Vector3 screenPos;
  /// <summary>
  /// Holds only the latest tracking coroutine, so StopSwitchingTiles can stop it.
  /// </summary>
  protected Coroutine overrideRoutine;
  protected float beginMovementTime;
  public float distanceToCamera = 20;
  public float rotationDuration = 0.5f;
  /// <summary>
  /// Seconds that OverridePositionFromTile keeps overriding the position.
  /// </summary>
  protected float timeOut = 1.0f;

  public override void Init(params object[] initParameters)
  {
    // The first init parameter must be the tile. Any other type gives null here, and the
    // reparenting below then fails.
    myTile = initParameters[0] as AbstractTile;

    //Re-Parent
    Transform tilesRenderersParent = myTile.transform.parent;
    // Find searches only the direct children of the tile's parent, so every renderer whose tile
    // shares that parent reuses one folder.
    Transform tilesRenderersFolder = tilesRenderersParent.Find("Tiles Renderers Folder");
    if (tilesRenderersFolder == null) {
      tilesRenderersFolder = new GameObject("Tiles Renderers Folder").transform;
      tilesRenderersFolder.transform.SetParent(tilesRenderersParent);
      tilesRenderersFolder.transform.localPosition = Vector3.zero;
    }
    this.transform.SetParent(tilesRenderersFolder);

    //Position
    myCamera = Singleton<StarWarsUtils>.Instance.GetCameraLayer(gameObject.layer);
    StartCoroutine(WaitForBoardPiece(myTile, () => 
      this.transform.position = GetWorldPositionFromBoardPosition(myTile.BoardPiece.transform.position)));
    // These are static events, so the handlers must be removed in OnDestroy or they stay
    // registered after this object is destroyed.
    BoardAnimations.OnUserStartedTilesSwitch += StartSwitchingTiles;
    BoardAnimations.OnUserTilesSwitchReturned += StopSwitchingTiles;
  }

  void OnDestroy()
  {
    BoardAnimations.OnUserStartedTilesSwitch -= StartSwitchingTiles;
    BoardAnimations.OnUserTilesSwitchReturned -= StopSwitchingTiles;
  }

  public void ShowHitEffect()
  {
    if(hitPrefab != null) {
      GameObject hitEffect = Instantiate(hitPrefab);
      hitEffect.transform.position = this.transform.position;
      Destroy(hitEffect, 1.0f);
    }
  }

  /// <summary>
  /// The tween is speed-based, so velocity is in world units per second. On completion,
  /// intendedPosition is set one frame of travel past the end along the direction of the move. For
  /// example, a move from (0,0,0) to (1,0,0) at velocity 5 with deltaTime 0.02 gives (1.1,0,0). A
  /// later call with keepVelocity first jumps to that point.
  /// </summary>
  public void DoMove(Vector3 boardPosition, float velocity, Ease easeCurve, bool keepVelocity)
  {
    if (keepVelocity) {
      this.transform.position = intendedPosition;
    }
    startPosition = this.transform.position;

    Tweener tween = 
      transform.DOMove(GetWorldPositionFromBoardPosition(boardPosition), velocity, false).SetSpeedBased().SetEase(easeCurve);
    tween.OnComplete(() =>
    {
      intendedPosition = this.transform.position + 
        velocity * (this.transform.position - startPosition).normalized * Time.deltaTime;
    });
  }

  public void SetPosition(Vector3 position)
  {
    transform.position = GetWorldPositionFromBoardPosition(position);
  }

  /// <summary>
  /// Vector2.Angle is unsigned, so the z of the cross product gives the turn direction. For (1,0)
  /// to (0,1) the angle is 90 and z is 1, so the model turns by -90 about its local z. A reversal
  /// turns by 180. Any other angle turns by 0, but onDone still waits out rotationDuration, while
  /// an angle of 0 calls onDone at once.
  /// </summary>
  public void DoRotate(Vector2 currentDirection, Vector2 targetDirection, System.Action onDone = null)
  {
    float angle = Vector2.Angle(currentDirection, targetDirection);
    float sign = Vector3.Cross(currentDirection, targetDirection).z;
    if (angle == 0) {
      if (onDone != null) {
        onDone();
      }
    }
    else {
      float rotationValue = 0;
      if (Mathf.Abs(angle) == 180) {
        rotationValue = 180;
      }
      else if (Mathf.Abs(angle) == 90) {
        rotationValue = angle * -sign;
      }
      model.DOLocalRotate(Vector3.forward * rotationValue, rotationDuration, RotateMode.LocalAxisAdd).OnComplete(() =>{
        if (onDone != null) {
          onDone();
        }
      });
    }
    lastDirection = targetDirection;
  }

  public void Animate(Vector2 dir)
  {
  }

  protected Vector3 GetWorldPositionFromBoardPosition(Vector3 boardPosition)
  {
    screenPos = Match3Manager.Instance.gameCamera.WorldToScreenPoint(boardPosition);
    screenPos.z = distanceToCamera;
    return myCamera.ScreenToWorldPoint(screenPos);
  }

  IEnumerator WaitForBoardPiece(AbstractTile tile, System.Action _action)
  {
    yield return new WaitUntil(() => tile.BoardPiece != null);
    if (_action != null)
      _action();
  }

  /// <summary>
  /// Each matching swap replaces overrideRoutine with a new coroutine.
  /// </summary>
  protected void StartSwitchingTiles(AbstractTile t1, AbstractTile t2)
  {
    if ((myTile == t1) || (myTile == t2)) {
      overrideRoutine = StartCoroutine(OverridePositionFromTile());
    }
  }

  protected void StopSwitchingTiles(AbstractTile t1, AbstractTile t2)
  {
    // The 0.2 second delay lets the tracking continue briefly after the swap returns before it is
    // stopped.
    Singleton<StarWarsUtils>.Instance.SafeDoAfterSeconds(this, 0.2f, ()=>{
      if ((myTile == t1) || (myTile == t2)) {
        StopCoroutine(overrideRoutine);
      }
    });
  }

  /// <summary>
  /// Follows the tile's transform rather than its board piece, so the renderer moves with the tile
  /// during a swap. The loop ends by itself timeOut seconds after it starts.
  /// </summary>
  IEnumerator OverridePositionFromTile()
  {
    beginMovementTime = Time.timeSinceLevelLoad;
    while(beginMovementTime + timeOut > Time.timeSinceLevelLoad) {
      if (myTile != null) {
        transform.position = GetWorldPositionFromBoardPosition(myTile.transform.position);
      }
      yield return null;
    }
  }

  /// <summary>
  /// The axes map crosswise: positive y becomes Right, negative y Left, positive x Down and
  /// negative x Up. A zero or diagonal vector matches no case, and OnFinish is never called.
  /// </summary>
  public void DoShakeEffect(Vector3 sense, System.Action OnFinish, float offsetShakeMove = 0.1f, float timeToShakeStep = 0.1f)
  {
    if (sense.y > 0 && sense.x == 0) {
      DoShakeEffect(MatchSense.Right, OnFinish, offsetShakeMove, timeToShakeStep);
    }
    else if (sense.y < 0 && sense.x == 0) {
      DoShakeEffect(MatchSense.Left, OnFinish, offsetShakeMove, timeToShakeStep);
    }
    else if (sense.y == 0 && sense.x > 0) {
      DoShakeEffect(MatchSense.Down, OnFinish, offsetShakeMove, timeToShakeStep);
    }
    else if (sense.y == 0 && sense.x < 0) {
      DoShakeEffect(MatchSense.Up, OnFinish, offsetShakeMove, timeToShakeStep);
    }
  }

  public enum MatchSense
  {
    Up,
    Right,
    Down,
    Left
  }

  /// <summary>
  /// Moves the renderer opposite to the offset and then back. For Up with offset 0.1 it goes to
  /// local y -0.1 and returns to the start, each step taking timeToShakeStep. OnFinish runs when
  /// the return step starts, not when it ends.
  /// </summary>
  public void DoShakeEffect(MatchSense sense, System.Action OnFinish, float offsetShakeMove = 0.1f, float timeToShakeStep = 0.1f)
  {
    Vector3 offsetValue;
    offsetValue = new Vector3();
    switch (sense) {
      case MatchSense.Up: offsetValue = new Vector3(0, offsetShakeMove, 0); break;
      case MatchSense.Down: offsetValue = new Vector3(0, -offsetShakeMove, 0); break;
      case MatchSense.Left: offsetValue = new Vector3(-offsetShakeMove, 0, 0); break;
      case MatchSense.Right: offsetValue = new Vector3(offsetShakeMove, 0, 0); break;
    }
    var localPositionInicial = this.transform.localPosition;
    Sequence mSequence = DOTween.Sequence();
    mSequence.Append(this.transform.DOLocalMove(localPositionInicial - offsetValue, timeToShakeStep));
    mSequence.OnComplete(() =>
    {
      this.transform.DOLocalMove(localPositionInicial, timeToShakeStep);
      if (OnFinish != null) {
        OnFinish();
      }
    });
    mSequence.Play();
  }
}
