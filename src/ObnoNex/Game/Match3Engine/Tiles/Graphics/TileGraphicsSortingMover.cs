using UnityEngine;

public class TileGraphicsSortingMover : MonoBehaviour
{
}
