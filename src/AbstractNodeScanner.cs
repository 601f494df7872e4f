/*
 * Abstract MonoBehaviour base for the node scanner components; it declares no members.
 */
using UnityEngine;

public abstract class AbstractNodeScanner : MonoBehaviour
{
}
