// Stand-in for FingerGestures' finger events: what FingerGestures.OnFingerEvent hands its listeners.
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
