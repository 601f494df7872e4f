using UnityEngine;

public class TileGraphicsLayerMover : MonoBehaviour
{
}
