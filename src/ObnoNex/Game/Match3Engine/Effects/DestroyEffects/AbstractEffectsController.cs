using UnityEngine;

public abstract class AbstractEffectsController : MonoBehaviour
{
}
