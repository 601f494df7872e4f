using System.Collections;
using UnityEngine;

/// <summary>
/// Moves an effect's trail object (origin) to a destination; run as a coroutine by the effect.
/// </summary>
public abstract class AbstractTrail : MonoBehaviour
{
    public abstract IEnumerator MoveTrail(Transform origin, Transform destination, float t, params object[] parameters);
}
