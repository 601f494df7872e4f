using UnityEngine;

public class TilesTriggerListener : MonoBehaviour
{
}
