using UnityEngine;

public class TileDestroyEffect : MonoBehaviour
{
}
