using UnityEngine;

/// <summary>
/// Keeps this object at its target's position (plus offset) every frame, once it has a target.
/// </summary>
public class FollowTargetTransform : MonoBehaviour
{
    public Transform target;
    public Vector3 offset;
    public bool followRotation;

    public void ManualInitComponent(Transform _target)
    {
        target = _target;
        Follow();
    }

    private void LateUpdate()
    {
        Follow();
    }

    private void Follow()
    {
        if (target == null)
        {
            return;
        }

        transform.position = target.position + offset;
        if (followRotation)
        {
            transform.rotation = target.rotation;
        }
    }
}
