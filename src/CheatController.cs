using UnityEngine;

/// <summary>
/// Development cheats for the debug UI, held by DordaTo.
/// </summary>
public class CheatController : MonoBehaviour
{
}
