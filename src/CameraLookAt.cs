/*
 * Turns the camera toward a target and zooms its field of view, holds there, then restores the
 * saved local rotation and field of view. The scene's MovePathCameraBehaviour stays paused for the
 * whole sequence and is re-enabled when the turn back completes.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

public class CameraLookAt : MonoBehaviour
{
    public Camera myCamera;

    /// <summary>
    /// Set when the turn toward the target completes, and cleared when the return starts.
    /// </summary>
    protected bool overridingPath;

    public Transform lookAtTarget;

    protected Transform newTarget;

    protected Vector3 originalRotation;

    protected float originalFov;

    protected float newFov;

    protected MovePathCameraBehaviour cachedMovePathCameraBehaviour;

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

    public void LookAt(Transform _target, float _zoom, float _zoomInTime = 1, float _lookingTime = 2, float _zoomOutTime = 1)
    {
        // The local rotation is saved because the return uses DOLocalRotate.
        originalRotation = myCamera.transform.localRotation.eulerAngles;
        originalFov = myCamera.fieldOfView;
        newTarget = _target;
        newFov = _zoom;

        CachedMovePathCameraBehaviour.DisablePathBehaviour(this);

        DOTween.To(() => myCamera.fieldOfView, x => myCamera.fieldOfView = x, _zoom, _zoomInTime)
            .SetEase(Ease.InOutCubic);

        myCamera.transform.DOLookAt(_target.position, _zoomInTime).OnComplete(()=>
            {
                overridingPath = true;
            }).SetEase(Ease.InOutCubic);

        // Started at once, so the looking time counts from this call and includes the zoom-in;
        // with the defaults, the camera rests on the target for 1 of the 2 seconds.
        StartCoroutine(BackToPath(_lookingTime, _zoomOutTime));
    }

    protected IEnumerator BackToPath(float _lookingTime, float _zoomOutTime)
    {
        yield return new WaitForSeconds(_lookingTime);
        // Snaps exactly onto the target before turning back, so the return always starts from the
        // same facing.
        myCamera.transform.LookAt(newTarget.position);
        overridingPath = false;
        DOTween.To(() => myCamera.fieldOfView, x => myCamera.fieldOfView = x, originalFov, _zoomOutTime)
            .SetEase(Ease.InOutCubic);
        myCamera.transform.DOLocalRotate(originalRotation, _zoomOutTime).OnComplete(()=>
        {
            CachedMovePathCameraBehaviour.EnablePathBehaviour(this);
        }).SetEase(Ease.InOutCubic);
    }
}
