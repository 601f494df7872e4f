using UnityEngine;

public class TileBounceEffect : MonoBehaviour
{
}
