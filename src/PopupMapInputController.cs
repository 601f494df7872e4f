/*
 * Keeps the map's input disabled while this popup exists. It re-enables map input only while a
 * pointer is held down on the popup, and briefly around forwarding a click to a TapReceiver on the
 * same object. The ready and mapInputLocked flags keep each DisableInput call matched by at most
 * one EnableInput call.
 */
using System;
using ElmeNex.Core.Utils;
using ObnoNex.Maps;
using UnityEngine;
using UnityEngine.EventSystems;

public class PopupMapInputController : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerClickHandler
{
  private bool ready;
  private bool mapInputLocked;
  private TapReceiver tapReceiver;

  private void Awake()
  {
    // ready is set only here, so if MapController is not valid at Awake, locking and unlocking
    // never act for this popup's lifetime.
    if (Singleton<MapController>.IsInstanceValid)
      ready = true;
    LockMapInput();
    tapReceiver = GetComponent<TapReceiver>();
  }

  private void OnDestroy()
  {
    if (!Singleton<MapController>.IsInstanceValid)
      return;
    UnlockMapInput();
  }

  public void OnPointerDown(PointerEventData eventData)
  {
    UnlockMapInput();
  }

  public void OnPointerUp(PointerEventData eventData)
  {
    LockMapInput();
  }

  public void OnPointerClick(PointerEventData eventData)
  {
    if (tapReceiver == null)
      return;
    // Map input is unlocked only for the duration of the forwarded click, then locked again.
    UnlockMapInput();
    tapReceiver.PropagateEvent(TapReceiver.TypeOfEventHandler.POINTER_CLICK, eventData);
    LockMapInput();
  }

  private void LockMapInput()
  {
    // The mapInputLocked check stops repeated DisableInput calls for the same popup.
    if (!ready || mapInputLocked || !Singleton<MapController>.IsInstanceValid)
      return;
    Singleton<MapController>.Instance.DisableInput(this);
    mapInputLocked = true;
  }

  private void UnlockMapInput()
  {
    if (!ready || !mapInputLocked || !Singleton<MapController>.IsInstanceValid)
      return;
    Singleton<MapController>.Instance.EnableInput(this);
    mapInputLocked = false;
  }
}
