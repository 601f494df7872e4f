/*
 * Fits a training droid model once it appears under trainingDroidPoint and gives it a shadow. A
 * coroutine started in Start waits frame by frame for the model and then for its
 * FollowTargetTransform, applying the configured scale, rotation and UI offset. It then spawns the
 * shadow under the point, binds it to the droid body object and faces its BillBoard toward the
 * matching camera.
 */
using ElmeNex.Core.Utils;
using ObnoNex.Utils;
using System.Collections;
using UnityEngine;

public class AhsokaDojoLayout : MonoBehaviour
{
    public Transform trainingDroidPoint;

    public Vector3 trainingDroidPointLocalScale;
    public Vector3 trainingDroidPointLocalRotation;
    public Vector3 trainingDroidUILocalOffset;
    public GameObject trainingDroidShadowPrefab;

    void Start()
    {
        StartCoroutine(DoStuff());
    }

    IEnumerator DoStuff()
    {
        if (trainingDroidPoint != null)
        {
            // Yields one frame per check; if no child is ever added, the coroutine keeps waiting
            // for as long as it runs.
            while (trainingDroidPoint.childCount == 0 || trainingDroidPoint.GetChild(0) == null)
            {
                yield return null;
            }

            var pointModel = trainingDroidPoint.GetChild(0);

            if (pointModel != null)
            {
                pointModel.localScale = trainingDroidPointLocalScale;
                pointModel.localRotation = Quaternion.Euler(trainingDroidPointLocalRotation);

                // Polls again each frame until a FollowTargetTransform exists on the model or any
                // descendant.
                while (pointModel.GetComponentInChildren<FollowTargetTransform>() == null)
                {
                    yield return null;
                }

                var followTarget = pointModel.GetComponentInChildren<FollowTargetTransform>();

                if (followTarget != null)
                {
                    // The offset is added to the existing local position rather than replacing it.
                    followTarget.transform.localPosition = followTarget.transform.localPosition + trainingDroidUILocalOffset;

                    var trainingDroidShadowInstance = Instantiate(trainingDroidShadowPrefab);
                    // After parenting, local position, scale and rotation are reset so the shadow
                    // sits at the point's origin with no extra scaling or turn.
                    trainingDroidShadowInstance.transform.SetParent(trainingDroidPoint);
                    trainingDroidShadowInstance.transform.localPosition = Vector3.zero;
                    trainingDroidShadowInstance.transform.localScale = Vector3.one;
                    trainingDroidShadowInstance.transform.localRotation = Quaternion.identity;

                    var shadowFollowTargetTransform = trainingDroidShadowInstance.GetComponent<FollowTargetTransform>();

                    if (shadowFollowTargetTransform != null)
                    {
                        // Found by name across the scene; if absent, the shadow stays unbound and
                        // no camera is assigned.
                        var trainingDroidCtrlBody = GameObject.Find("TrainingDroid_Ctrl_Body");

                        if (trainingDroidCtrlBody != null)
                        {
                            shadowFollowTargetTransform.ManualInitComponent(trainingDroidCtrlBody.transform);

                            var mainCamera = Singleton<StarWarsUtils>.Instance.GetCameraLayer(shadowFollowTargetTransform.gameObject.layer, false);

                            if (mainCamera != null)
                            {
                                var billBoard = shadowFollowTargetTransform.GetComponent<BillBoard>();

                                billBoard.cameraTransform = mainCamera.transform;
                            }
                        }
                    }
                }
            }
        }
    }
}
