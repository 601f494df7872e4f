/*
 * A MonoBehaviour component with no members of its own, adding nothing beyond its base.
 */
using UnityEngine;
using System.Runtime;

public class PathTools : MonoBehaviour
{
}
