using UnityEngine;

public class TileGraphicController : MonoBehaviour
{
}
