using UnityEngine;

public abstract class AbstractCustomSearchForCrystalBomb : MonoBehaviour
{
}
