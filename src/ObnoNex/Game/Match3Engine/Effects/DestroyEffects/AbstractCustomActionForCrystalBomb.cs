using UnityEngine;

public abstract class AbstractCustomActionForCrystalBomb : MonoBehaviour
{
}
