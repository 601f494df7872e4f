using UnityEngine;

public class DestroyEffectDetector : MonoBehaviour
{
}
