// Stand-in for the FingerGestures input library: the host (player, tests) puts fingers down, moves and
// lifts them on screen positions; finger events go to OnFingerEvent, tap/swipe gestures to OnGestureEvent and to the live
// recognizers, which raise their C# events and send their messages, as the library does.
using System.Collections.Generic;
using UnityEngine;

public delegate void FingerEventHandler(FingerEvent eventData);
public delegate void GestureEventHandler(Gesture gesture);

public class FingerGestures : MonoBehaviour
{
	public enum SwipeDirection
	{
		None = 0,
		Right = 1,
		Left = 2,
		Up = 4,
		Down = 8,
	}

	public class Finger
	{
		public int Index { get; internal set; }
		public bool IsDown { get; internal set; }
		public Vector2 Position { get; internal set; }
		public Vector2 StartPosition { get; internal set; }
		public Vector2 PreviousPosition { get; internal set; }
		public float StarTime { get; internal set; }
		internal GameObject startSelection;
		internal RaycastHit startHit;
		internal float stationarySince;
		internal bool moved;
	}

	/// <summary>
	/// A finger that moves less than this many pixels between down and up taps; farther, it swipes.
	/// </summary>
	public static float TapMoveTolerance = 10f;

	public static event FingerEventHandler OnFingerEvent;
	public static event GestureEventHandler OnGestureEvent;

	private static readonly Dictionary<int, Finger> fingers = new Dictionary<int, Finger>();

	static FingerGestures()
	{
		EngineHost.BeforeUpdate += Tick;
		EngineHost.OnReset += () => fingers.Clear();
	}

	public static Finger GetFinger(int index)
	{
		Finger finger;
		if (!fingers.TryGetValue(index, out finger))
		{
			finger = new Finger { Index = index };
			fingers[index] = finger;
		}
		return finger;
	}

	#region Host input

	/// <summary>
	/// Puts a finger down. The selection is the given object, or what a ray from the screen point hits.
	/// </summary>
	public static void FingerDown(int index, Vector2 position, GameObject selection = null)
	{
		Finger finger = GetFinger(index);
		finger.IsDown = true;
		finger.moved = false;
		finger.Position = finger.PreviousPosition = finger.StartPosition = position;
		finger.StarTime = finger.stationarySince = Time.time;
		RaycastHit hit;
		GameObject hitObject = ScreenRaycaster.Pick(position, out hit);
		finger.startSelection = selection != null ? selection : hitObject;
		finger.startHit = hit;
		Dispatch(new FingerDownEvent(), finger, "OnFingerDown");
	}

	public static void FingerMove(int index, Vector2 position)
	{
		Finger finger = GetFinger(index);
		if (!finger.IsDown || position == finger.Position)
			return;
		finger.PreviousPosition = finger.Position;
		finger.Position = position;
		var motion = new FingerMotionEvent { Phase = finger.moved ? FingerMotionPhase.Updated : FingerMotionPhase.Started, ElapsedTime = Time.time - finger.StarTime };
		finger.moved = true;
		finger.stationarySince = Time.time;
		Dispatch(motion, finger, "OnFingerMove");
	}

	/// <summary>
	/// Lifts a finger (after a move to the position): a finger up event, then a tap or a swipe.
	/// </summary>
	public static void FingerUp(int index, Vector2 position)
	{
		Finger finger = GetFinger(index);
		if (!finger.IsDown)
			return;
		FingerMove(index, position);
		finger.IsDown = false;
		if (finger.moved)
			Dispatch(new FingerMotionEvent { Phase = FingerMotionPhase.Ended, ElapsedTime = Time.time - finger.StarTime }, finger, "OnFingerMove");
		Dispatch(new FingerUpEvent { TimeHeldDown = Time.time - finger.StarTime }, finger, "OnFingerUp");

		Vector2 move = finger.Position - finger.StartPosition;
		if (move.magnitude <= TapMoveTolerance)
			Recognize<TapRecognizer>(new TapGesture { Taps = 1 }, finger, "OnTap");
		else
		{
			float elapsed = Mathf.Max(Time.time - finger.StarTime, Time.deltaTime);
			Recognize<SwipeRecognizer>(new SwipeGesture { Move = move, Velocity = move.magnitude / elapsed, Direction = DirectionOf(move) }, finger, "OnSwipe");
		}
	}

	public static void Tap(Vector2 position, GameObject selection = null)
	{
		FingerDown(0, position, selection);
		FingerUp(0, position);
	}

	public static void Swipe(Vector2 from, Vector2 to, GameObject selection = null)
	{
		FingerDown(0, from, selection);
		FingerMove(0, Vector2.Lerp(from, to, 0.5f));
		FingerUp(0, to);
	}

	#endregion

	public static SwipeDirection DirectionOf(Vector2 move)
	{
		if (move == Vector2.zero)
			return SwipeDirection.None;
		if (Mathf.Abs(move.x) >= Mathf.Abs(move.y))
			return move.x > 0f ? SwipeDirection.Right : SwipeDirection.Left;
		return move.y > 0f ? SwipeDirection.Up : SwipeDirection.Down;
	}

	// A finger held still for a frame or more sends stationary motion events every frame.
	private static void Tick()
	{
		foreach (Finger finger in new List<Finger>(fingers.Values))
		{
			if (finger.IsDown && Time.time > finger.stationarySince)
				Dispatch(new FingerMotionEvent { Phase = FingerMotionPhase.Updated, ElapsedTime = Time.time - finger.stationarySince }, finger, "OnFingerStationary");
		}
	}

	private static void Dispatch(FingerEvent e, Finger finger, string name)
	{
		e.Name = name;
		e.Finger = finger;
		e.Position = finger.Position;
		e.Selection = finger.startSelection;
		e.Hit = finger.startHit;
		if (OnFingerEvent != null)
			OnFingerEvent(e);
	}

	private static void Recognize<T>(Gesture gesture, Finger finger, string message) where T : GestureRecognizer
	{
		gesture.Position = finger.Position;
		gesture.StartPosition = finger.StartPosition;
		gesture.Selection = gesture.StartSelection = finger.startSelection;
		gesture.Hit = finger.startHit;
		gesture.ElapsedTime = Time.time - finger.StarTime;
		gesture.State = GestureRecognitionState.Recognized;
		if (OnGestureEvent != null)
			OnGestureEvent(gesture);
		foreach (T recognizer in Object.FindObjectsOfType<T>())
		{
			if (recognizer.enabled)
				recognizer.Raise(gesture, message);
		}
	}
}
