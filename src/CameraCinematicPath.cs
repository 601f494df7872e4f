/*
 * Flies the camera along a CatmullRom path through the configured points, then waits and flies the
 * reversed path back to its starting point while rotating back to its starting angles. An optional
 * field-of-view zoom runs alongside and returns on its own timer. Both sequences pause the scene's
 * MovePathCameraBehaviour when they start, and each re-enables it from its last completion
 * callback. Tween callbacks start coroutines that hold the waits between legs, so the order is:
 * tween out, coroutine wait, tween back, callback.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Core.PathCore;
using DG.Tweening.Plugins.Options;
using CameraConfig = ObnoNex.Maps.SceneDirector.CameraConfig;
using UnityEngine;

public class CameraCinematicPath : MonoBehaviour
{
    public Camera myCamera;

    protected MovePathCameraBehaviour cachedMovePathCameraBehaviour;
    /// <summary>
    /// The first read finds the behaviour with FindObjectOfType and caches it. The search runs
    /// again on any later read while the cached reference is null, including after the found object
    /// is destroyed.
    /// </summary>
    public MovePathCameraBehaviour CachedMovePathCameraBehaviour
    {
        get
        {
            if (cachedMovePathCameraBehaviour == null)
            {
                cachedMovePathCameraBehaviour = FindObjectOfType<MovePathCameraBehaviour>();
            }
            return cachedMovePathCameraBehaviour;
        }
    }

    /// <summary>
    /// Unity calls Reset when the component is added or reset in the editor, so the camera on the
    /// same GameObject becomes the default.
    /// </summary>
    private void Reset()
    {
        myCamera = GetComponent<Camera>();
    }
    /// <summary>
    /// Stops pending WaitAndPathBack and ZoomOut waits, so no return leg starts after destruction;
    /// tweens that are already running are not coroutines and are not stopped here.
    /// </summary>
    private void OnDestroy()
    {
        StopAllCoroutines();
    }

    public void DoPath(CameraConfig _config)
    {
        DOTween.logBehaviour = LogBehaviour.Verbose;

        List<Transform> path = _config.path;
        float moveInTime = _config.moveInTime;
        float _waitingTime = _config.waitingMoveTime;
        float _moveBackTime = _config.moveBackTime;

        Transform _lookAtTarget = _config.target;

        List<Transform> newPath = new List<Transform>();

        // The camera itself is the first point, so the outbound path starts from where the camera
        // is now rather than jumping to the first configured point.
        newPath.Insert(0, myCamera.transform);
        newPath.AddRange(path);

        Vector3[] newPa = new Vector3[newPath.Count];

        Vector3[] inversePathPositions = new Vector3[newPath.Count];

        // Positions are copied now, so moving the camera or the points later changes neither leg.
        // The reversed array ends at the camera's start: for camera C and points A, B, the path
        // out is C, A, B and the path back is B, A, C.
        for (int i = 0; i < newPath.Count; i++)
        {
            newPa[i] = newPath[i].position;
            inversePathPositions[i] = newPath[newPath.Count - 1 - i].position;
        }

        CachedMovePathCameraBehaviour.DisablePathBehaviour(this);

        // Captured before any tween runs, so the return leg rotates back to the orientation the
        // camera had before the cinematic.
        Vector3 originRotation = myCamera.transform.eulerAngles;

        // The return leg, and so the re-enabling of the path behaviour, starts only from this
        // tween's OnComplete.
        var tween = myCamera.transform.DOPath(newPa, moveInTime, PathType.CatmullRom, PathMode.Full3D, 10, Color.blue).OnComplete(() => 
            {
            StartCoroutine(WaitAndPathBack(inversePathPositions, originRotation, _waitingTime, _moveBackTime, () => 
                {
                CachedMovePathCameraBehaviour.EnablePathBehaviour(this);

                }));
            });

        if (_lookAtTarget != null)
        {
            float lookCurrentTime = 0;
            float lookAtSmoothTransitionTime = _config.lookAtSmoothTransitionTime;

            tween.OnUpdate(() =>
            {
                // The blend factor is elapsed time, capped at 1, divided by the transition time.
                // With a transition time of 2, Slerp gets 0.25 after 0.5 s, and from 1 s on it
                // gets 0.5 every frame; each frame starts from the current rotation, so the camera
                // keeps closing on the target.
                lookCurrentTime += Time.deltaTime;
                lookCurrentTime = Mathf.Clamp01(lookCurrentTime);
                var lookRotation = Quaternion.LookRotation(_lookAtTarget.position - myCamera.transform.position);
                myCamera.transform.rotation = Quaternion.Slerp(myCamera.transform.rotation, lookRotation, lookCurrentTime / lookAtSmoothTransitionTime);
            });
        }
        // A zoom of zero or less skips the field-of-view sequence; otherwise it runs in parallel
        // with the path sequence.
        if (_config.zoom > 0)
        {
            CachedMovePathCameraBehaviour.DisablePathBehaviour(this);

            float newZoom = _config.zoom;
            float zoomInTime = _config.zoomInTime;
            float _zoomOutTime = _config.zoomOutTime;
            float _lookingTime = _config.lookingTime;
            float originalFov = myCamera.fieldOfView;

            DOTween.To(() => myCamera.fieldOfView, x => myCamera.fieldOfView = x, newZoom, zoomInTime)
                .SetEase(Ease.InOutCubic)
                .OnComplete(() =>
                    {
                        // The looking time counts from the end of the zoom-in.
                        StartCoroutine(ZoomOut(_zoomOutTime, _lookingTime, originalFov));
                    });
                    
        }
    }

    /// <summary>
    /// Rotate works in local space by default, so turning by minus the current local z angle
    /// removes the roll and keeps x and y.
    /// </summary>
    protected void CancelRotationZ(Transform t)
    {
        t.Rotate(new Vector3(0, 0, -t.localRotation.eulerAngles.z));
    }

    /// <summary>
    /// After the wait, the rotation and the reverse path run together for the same duration; only
    /// the path tween's completion calls the callback.
    /// </summary>
    protected IEnumerator WaitAndPathBack(Vector3[] _points, Vector3 _originalRotation, float _waitingTime = 2, float _moveBackTime = 1, System.Action _callBack = null)
    {
        yield return new WaitForSeconds(_waitingTime);

        myCamera.transform.DORotate(_originalRotation, _moveBackTime, RotateMode.Fast);

        myCamera.transform.DOPath(_points, _moveBackTime, PathType.CatmullRom, PathMode.Full3D, 10, Color.red).OnComplete(() =>
            {
                if (_callBack != null) _callBack();
            });
    }
    /// <summary>
    /// _originalFov is the value read before the zoom-in started, so the camera returns to exactly
    /// that field of view.
    /// </summary>
    protected IEnumerator ZoomOut(float _zoomOutTime, float _lookingTime, float _originalFov)
    {
        yield return new WaitForSeconds(_lookingTime);

        DOTween.To(() => myCamera.fieldOfView, x => myCamera.fieldOfView = x, _originalFov, _zoomOutTime)
            .SetEase(Ease.InOutCubic)
            .OnComplete(() =>
                {
                    CachedMovePathCameraBehaviour.EnablePathBehaviour(this);
                });
    }
}
