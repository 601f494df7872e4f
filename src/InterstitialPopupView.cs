/*
 * Declares no members; it only provides a component type that can be attached.
 */
using UnityEngine;

public class InterstitialPopupView : MonoBehaviour
{
}
