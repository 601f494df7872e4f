/*
 * Turns the object's collider on with Lock and off with Unlock. Both do nothing if no collider was
 * found in Awake.
 */
using UnityEngine;

public class TutorialTileLayer : MonoBehaviour
{
    private Collider _collider;

    private void Awake()
    {
        _collider = GetComponent<Collider>();
    }

    public void Lock()
    {
        if (_collider != null) _collider.enabled = true;
    }

    public void Unlock()
    {
        if (_collider != null) _collider.enabled = false;
    }
}
