/*
 * Turns pointer input into three events: onTap for a click while no drag is under way, onPressed
 * once when a press lasts longer than longPressTime, and onReleased on each release.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

public class UIButtonPress : MonoBehaviour, IPointerClickHandler, IPointerDownHandler, IPointerUpHandler, IBeginDragHandler, IEndDragHandler
{
	public float longPressTime = 0.2f;
	private bool pressed = false;
	private bool dragging = false;
	private bool longPressTriggered = false;
	private float timePressStarted = 0f;

	public UnityEvent onTap;
	public UnityEvent onPressed, onReleased;

	public void OnPointerClick (PointerEventData eventData)
	{
		if (!dragging) {
			onTap.Invoke ();
		}
	}
	void Update()
	{
		// Example: a press at 1.0 s with a 0.2 s threshold fires on the first frame after 1.2 s,
		// and longPressTriggered stops it from firing again during that press.
		if (pressed && !longPressTriggered && Time.time - timePressStarted > longPressTime) {
			longPressTriggered = true;
			onPressed.Invoke ();
		}
	}
	public void OnPointerDown (PointerEventData eventData)
	{
		timePressStarted = Time.time;
		pressed = true;
		// Clearing the flag here lets every new press fire onPressed again.
		longPressTriggered = false;
	}
	public void OnPointerUp (PointerEventData eventData)
	{
		onReleased.Invoke ();
		pressed = false;
	}

	public void OnBeginDrag(PointerEventData eventData)
	{
		dragging = true;
	}
	public void OnEndDrag(PointerEventData eventData)
	{
		dragging = false;
	}
}
