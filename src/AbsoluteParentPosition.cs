/*
 * Moves this object to a parent's world position plus a fixed offset, every frame.
 */
using UnityEngine;

public class AbsoluteParentPosition : MonoBehaviour {
    public Transform parent;
    public Vector3 offset;

    void Update() {
        if (parent != null) {
            // The offset is added in world space, so the parent's rotation and scale never change
            // it.
            transform.position = parent.transform.position + offset;
        }
    }

    public void SetParent(Transform parent) {
        this.parent = parent;
    }
}
