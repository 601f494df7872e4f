using UnityEngine;

public abstract class AbstractTrail : MonoBehaviour
{
}
