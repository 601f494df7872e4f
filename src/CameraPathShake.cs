/*
 * Shakes this object's position with DOTween, pausing the scene's MovePathCameraBehaviour during
 * the shake and re-enabling it when the tween completes.
 */
using DG.Tweening;
using UnityEngine;

public class CameraPathShake : MonoBehaviour
{
    private void Reset()
    {

    }

    private void Awake()
    {
    }

    private void OnDestroy()
    {
        StopAllCoroutines();
    }

    public void Shake(float shakeTime = 1, float shakeAmount = .7f, int vibrato = 10)
    {
        // Each call searches the scene again with FindObjectOfType.
        FindObjectOfType<MovePathCameraBehaviour>().DisablePathBehaviour(this);

        transform.DOShakePosition(shakeTime, shakeAmount, vibrato,90,false).OnComplete(()=>
            {
                BackToPath();
            });
    }

    protected void BackToPath()
    {
        FindObjectOfType<MovePathCameraBehaviour>().EnablePathBehaviour(this);
    }
}
