// Stand-in for FingerGestures' finger events and their detectors (FingerDownDetector, FingerUpDetector,
// FingerMotionDetector): each live detector raises its C# event and sends its message to its target object.
using UnityEngine;

public enum FingerMotionPhase
{
	None,
	Started,
	Updated,
	Ended,
}

public class FingerEvent
{
	public string Name { get; internal set; }
	public FingerGestures.Finger Finger { get; internal set; }
	public Vector2 Position { get; internal set; }
	public GameObject Selection { get; internal set; }
	public RaycastHit Hit { get; internal set; }
	public FingerEventDetector Detector { get; internal set; }
}

public class FingerDownEvent : FingerEvent
{
}

public class FingerUpEvent : FingerEvent
{
	public float TimeHeldDown { get; internal set; }
}

public class FingerMotionEvent : FingerEvent
{
	public FingerMotionPhase Phase { get; internal set; }
	public float ElapsedTime { get; internal set; }
}

public abstract class FingerEventDetector : MonoBehaviour
{
	public bool UseSendMessage = true;
	public GameObject MessageTarget;

	internal abstract bool Accepts(FingerEvent e);

	internal void Raise(FingerEvent e)
	{
		e.Detector = this;
		OnRaise(e);
		if (UseSendMessage)
			(MessageTarget != null ? MessageTarget : gameObject).SendMessage(e.Name, e, SendMessageOptions.DontRequireReceiver);
	}

	protected abstract void OnRaise(FingerEvent e);
}

public class FingerDownDetector : FingerEventDetector
{
	public event FingerEventHandler OnFingerDown;

	internal override bool Accepts(FingerEvent e) { return e is FingerDownEvent; }

	protected override void OnRaise(FingerEvent e)
	{
		if (OnFingerDown != null)
			OnFingerDown(e);
	}
}

public class FingerUpDetector : FingerEventDetector
{
	public event FingerEventHandler OnFingerUp;

	internal override bool Accepts(FingerEvent e) { return e is FingerUpEvent; }

	protected override void OnRaise(FingerEvent e)
	{
		if (OnFingerUp != null)
			OnFingerUp(e);
	}
}

public class FingerMotionDetector : FingerEventDetector
{
	public event FingerEventHandler OnFingerMove;
	public event FingerEventHandler OnFingerStationary;

	internal override bool Accepts(FingerEvent e) { return e is FingerMotionEvent; }

	protected override void OnRaise(FingerEvent e)
	{
		FingerEventHandler handler = e.Name == "OnFingerStationary" ? OnFingerStationary : OnFingerMove;
		if (handler != null)
			handler(e);
	}
}
