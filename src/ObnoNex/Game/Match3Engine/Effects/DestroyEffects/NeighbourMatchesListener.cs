using UnityEngine;

public class NeighbourMatchesListener : MonoBehaviour
{
}
