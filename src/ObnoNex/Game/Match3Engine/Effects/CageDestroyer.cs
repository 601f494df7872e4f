using UnityEngine;

public class CageDestroyer : MonoBehaviour
{
}
