using UnityEngine;

public abstract class AbstractActionForCrystalBomb : MonoBehaviour
{
}
