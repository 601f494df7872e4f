/*
 * Places a creature sprite over a board tile and plays its body and tentacle animations, scale
 * tweens, spawned effects and audio events. Its position comes from projecting the tile's board
 * piece through the game camera into screen space, then back into world space through the camera
 * for this object's layer. SetParent binds the tile and that camera; until it is called, Update
 * does nothing.
 */
using UnityEngine;
using DG.Tweening;
using ElmeNex.Core.Utils;
using ObnoNex.Utils;
using System.Collections;

public class SWDianogaRenderer : MonoBehaviour
{
  public SpriteRenderer body;
  public SpriteRenderer tentacle;

  [Space(5)]
  [Header("Effects")]
  public GameObject dianogaOutEffectPrefab = null;
  public GameObject dianogaInEffectPrefab = null;
  public GameObject tentacleEffectPrefab = null;

  //Animation
  [Header("Animation")]
  [Space(5)]
  public Animator bodyAnimator;
  public Animator tentacleAnimator;
  private Camera myCamera;
  private DianogaTile myTile;
  private Vector3 screenPos;
  public float distanceToCamera = 20;
  public string downAnimTrigger = "Down";
  public string upAnimTrigger = "Up";
  public string tentacleAnimTrigger = "Show";

  //Audio
  [Space(5)]
  [Header("Audio")]
  public string appearAudioEvent = "DianogaAppear";
  public string damageAudioEvent = "DianogaDamage";
  public string tentacleAudioEvent = "DianogaTentacle";

  /// <summary>
  /// Runs before SetParent, so the body is shown, the tentacle hidden, and the appear audio event
  /// is sent as soon as the object wakes.
  /// </summary>
  void Awake()
  {
    EnableBody(true);
    EnableTentacles(false);
  }

  public void SetParent(DianogaTile owner)
  {
    myTile = owner;
    // Replaces any Animator assigned in the inspector with the first one found on this object or
    // its children.
    bodyAnimator = GetComponentInChildren<Animator>();
    myCamera = Singleton<StarWarsUtils>.Instance.GetCameraLayer(gameObject.layer);
    // The tile's board piece may not exist yet, so the first placement waits for it and is applied
    // once.
    StartCoroutine(WaitForBoardPiece(myTile, () =>
      transform.position = GetWorldPositionFromBoardPosition(myTile.BoardPiece.transform.position)));   
  }

  IEnumerator WaitForBoardPiece(AbstractTile tile, System.Action _action)
  {
    // WaitUntil checks the condition once per frame.
    yield return new WaitUntil(() => tile.BoardPiece != null);
    if (_action != null)
      _action();
  }

  protected Vector3 GetWorldPositionFromBoardPosition(Vector3 boardPosition)
  {
    // Board coordinates are turned into screen pixels with the game camera. The depth is then
    // replaced by distanceToCamera, so the layer camera unprojects the point onto a plane that far
    // in front of it.
    screenPos = Match3Manager.Instance.gameCamera.WorldToScreenPoint(boardPosition);
    screenPos.z = distanceToCamera;
    return myCamera.ScreenToWorldPoint(screenPos);
  }
  /// <summary>
  /// Re-places the renderer every frame so it follows a board piece while that piece moves.
  /// </summary>
  void Update()
  {
    if ((myTile != null) && (myTile.BoardPiece != null)) {
      SetBoardPosition(myTile.BoardPiece.transform.position);
    }
  }

  public void SetBoardPosition(Vector3 position)
  {
    transform.position = GetWorldPositionFromBoardPosition(position);
  }

  public void EnableBody(bool enabled)
  {
    body.gameObject.SetActive(enabled);
    if (enabled) {
      if (!string.IsNullOrEmpty(appearAudioEvent)) {
        AudioEventsBroadcaster.SendAudioEvent(appearAudioEvent);
      }
    }
  }

  /// <summary>
  /// The tile and the tentacle are tweened to the same target scale over the same time. The
  /// tentacle effect is destroyed after 2 seconds.
  /// </summary>
  public void DoTentacleAnim(AbstractTile tile, Vector3 endVal, float time) {
    if (tile != null) {
      ScaleAnimation(tile.transform, endVal, time, Ease.OutCirc);
    }
    if (tentacle != null) {
      ScaleAnimation(tentacle.transform, endVal, time, Ease.OutCirc);
    }

    if(tentacleEffectPrefab != null) {
      SpawnEffect(tentacleEffectPrefab, 2f);
    }
  }

  protected void ScaleAnimation(Transform transf, Vector3 endVal, float time, Ease ease = Ease.OutCirc)
  {
    if (transf != null) {
      transf.DOScale(endVal, time).SetEase(ease);
    }
  }

  public void DoDownAnim() {
    if (bodyAnimator != null) {
      bodyAnimator.SetTrigger(downAnimTrigger);
    }
    SpawnEffect(dianogaOutEffectPrefab, 2f);
  }

  public void DoUpAnim() {
    if (bodyAnimator != null) {
      bodyAnimator.SetTrigger(upAnimTrigger);
    }
    SpawnEffect(dianogaInEffectPrefab, 2f);
  }

  public void EnableTentacles(bool enabled)
  {
    // Resets any scale left by DoTentacleAnim before toggling. The trigger fires whether the
    // tentacle is being shown or hidden, but audio plays only when it is shown.
    tentacle.transform.localScale = Vector3.one;
    tentacle.gameObject.SetActive(enabled);
    if (tentacleAnimator != null) {
      tentacleAnimator.SetTrigger(tentacleAnimTrigger);
    }

    if (enabled) {
      AudioEventsBroadcaster.SendAudioEvent(tentacleAudioEvent);
    }
  }
  
  /// <summary>
  /// A null prefab spawns nothing. The effect is put under the manager's fx pool at this renderer's
  /// current position, and it does not move with the renderer afterwards.
  /// </summary>
  protected virtual void SpawnEffect(GameObject prefab, float timeToDestroy = 2.0f) {
    if (prefab != null) {
      GameObject effect = Instantiate(prefab);
      effect.transform.SetParent(Match3Manager.Instance.fxPool);
      effect.transform.position = this.transform.position;
      Destroy(effect, timeToDestroy);
    }
  }
}
