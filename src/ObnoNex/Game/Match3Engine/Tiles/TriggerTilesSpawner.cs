using UnityEngine;

public class TriggerTilesSpawner : MonoBehaviour
{
}
