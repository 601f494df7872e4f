/*
 * Subscribes once to the gesture library's static finger event and turns each finger event into
 * one of four C# events, all gated by a single enable flag. Init can be called any number of
 * times: it finds or adds a ScreenRaycaster on the same object, pushes the camera list to it, and
 * hooks the handler only on the first call. Methods that need the raycaster call Init themselves.
 * The camera list kept here is the source the raycaster's array is rebuilt from after every
 * change.
 */
using System;
using System.Collections.Generic;
using ElmeNex.Core.Utils;
using UnityEngine;

/// <summary>
/// The game's one entry for touches outside the UI: it forwards the finger events of the gesture
/// library (down, up, move, stationary) as C# events, and keeps the cameras and ignored layers its
/// screen raycaster uses to tell what a finger touches. EnableTouches(false) stops the forwarding.
/// </summary>
public class GeneraInputManager : Singleton<GeneraInputManager>
{
    public event Action<InputFingerEventArgs> FingerDown;
    public event Action<InputFingerEventArgs> FingerUp;
    public event Action<InputFingerEventArgs> FingerMove;
    public event Action<InputFingerEventArgs> FingerStationary;

    private readonly List<Camera> cameras = new List<Camera>();
    private ScreenRaycaster raycaster;
    private bool initialized;
    private bool touchesEnabled = true;

    public void Init()
    {
        if (raycaster == null)
        {
            raycaster = GetComponent<ScreenRaycaster>();
            if (raycaster == null)
            {
                raycaster = gameObject.AddComponent<ScreenRaycaster>();
            }
            ApplyCameras();
        }
        // The separate flag stops the handler from being subscribed twice, since Init runs again
        // on every AddNewCameraForRaycast and AddNewLayerToIgnore.
        if (!initialized)
        {
            initialized = true;
            FingerGestures.OnFingerEvent += HandleFingerEvent;
        }
    }

    protected override void OnDestroy()
    {
        // The event is static, so without this the library would keep calling into a destroyed
        // singleton. Removing a handler that was never added does nothing.
        FingerGestures.OnFingerEvent -= HandleFingerEvent;
        base.OnDestroy();
    }

    public void EnableTouches(bool enable)
    {
        touchesEnabled = enable;
    }

    public void AddNewCameraForRaycast(Camera camera)
    {
        Init();
        if (camera != null && !cameras.Contains(camera))
        {
            cameras.Add(camera);
            ApplyCameras();
        }
    }

    public void RemoveCameraForRaycast(Camera camera)
    {
        if (cameras.Remove(camera))
        {
            ApplyCameras();
        }
    }

    public void CleanNullCameras()
    {
        // Unity's overloaded equality makes destroyed cameras compare equal to null, so they are
        // purged here too.
        if (cameras.RemoveAll(c => c == null) > 0)
        {
            ApplyCameras();
        }
    }

    public void AddNewLayerToIgnore(int layer)
    {
        Init();
        // A layer mask holds 32 bits. Layer 3, for example, sets bit 1 << 3 = 8, and values
        // outside 0..31 are ignored.
        if (layer >= 0 && layer < 32)
        {
            raycaster.IgnoreLayerMask = raycaster.IgnoreLayerMask.value | (1 << layer);
        }
    }

    public void RemoveLayerToIgnore(int layer)
    {
        // This does not call Init: with no raycaster there is no mask to clear.
        if (raycaster != null && layer >= 0 && layer < 32)
        {
            raycaster.IgnoreLayerMask = raycaster.IgnoreLayerMask.value & ~(1 << layer);
        }
    }

    private void ApplyCameras()
    {
        if (raycaster != null)
        {
            // The raycaster gets a fresh array each time, so later list changes reach it only
            // through this method.
            raycaster.Cameras = cameras.ToArray();
        }
    }

    private void HandleFingerEvent(FingerEvent fingerEvent)
    {
        if (!touchesEnabled)
        {
            return;
        }
        Action<InputFingerEventArgs> handler = null;
        // Event names not listed here leave handler null, and the event is dropped.
        switch (fingerEvent.Name)
        {
            case "OnFingerDown":
                handler = FingerDown;
                break;
            case "OnFingerUp":
                handler = FingerUp;
                break;
            case "OnFingerMove":
                handler = FingerMove;
                break;
            case "OnFingerStationary":
                handler = FingerStationary;
                break;
        }
        if (handler != null)
        {
            handler(new InputFingerEventArgs(fingerEvent));
        }
    }
}
