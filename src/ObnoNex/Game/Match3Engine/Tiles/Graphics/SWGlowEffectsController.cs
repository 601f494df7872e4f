using UnityEngine;

public class SWGlowEffectsController : MonoBehaviour
{
}
