using UnityEngine;

public abstract class AbstractLineRenderer : MonoBehaviour
{
}
