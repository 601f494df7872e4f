using UnityEngine;

public class PipeEffect : MonoBehaviour
{
}
