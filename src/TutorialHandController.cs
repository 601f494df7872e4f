/*
 * Tutorial helper hand: clicking its collider stops the hand, but unless handStopAfterTouch is
 * set, Awake disables the collider so clicks never reach OnMouseDown.
 */
using UnityEngine;


using ElmeNex.Core.Utils;

public class TutorialHandController : MonoBehaviour
{

    public bool handStopAfterTouch = false;
    // Use this for initialization
    void Awake()
    {
        if (!handStopAfterTouch)
        {
            Collider co = GetComponent<Collider>();
            if (co != null)
            {
                co.enabled = false;
            }
        }
    }

    void OnMouseDown()
    {
        TutorialBoardController.Instance.AutoStopHelperHand();
    }
}
