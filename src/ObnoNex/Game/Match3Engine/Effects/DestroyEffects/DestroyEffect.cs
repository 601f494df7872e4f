using UnityEngine;

public abstract class DestroyEffect : MonoBehaviour
{
}
