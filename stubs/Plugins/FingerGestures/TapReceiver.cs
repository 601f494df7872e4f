// Stand-in for the input plug-in's TapReceiver: hands UI pointer events on to the gesture library as
// finger input at the pointer's screen position, so what lies under the UI gets the tap.
using UnityEngine;
using UnityEngine.EventSystems;

public class TapReceiver : MonoBehaviour
{
	public enum TypeOfEventHandler
	{
		POINTER_CLICK,
		POINTER_DOWN,
		POINTER_UP,
	}

	public void PropagateEvent(TypeOfEventHandler type, PointerEventData eventData)
	{
		Vector2 position = eventData != null ? eventData.position : Vector2.zero;
		int finger = eventData != null ? Mathf.Max(eventData.pointerId, 0) : 0;
		switch (type)
		{
			case TypeOfEventHandler.POINTER_DOWN:
				FingerGestures.FingerDown(finger, position);
				break;
			case TypeOfEventHandler.POINTER_UP:
				FingerGestures.FingerUp(finger, position);
				break;
			default:
				FingerGestures.FingerDown(finger, position);
				FingerGestures.FingerUp(finger, position);
				break;
		}
	}
}
