using UnityEngine;

public class TileSpawnerBehavior : MonoBehaviour
{
}
