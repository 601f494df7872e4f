// Stand-in for FingerGestures' gestures and recognizers (TapRecognizer, SwipeRecognizer): each live
// recognizer raises OnGesture and sends its message ("OnTap", "OnSwipe") to its target object.
using UnityEngine;

public enum GestureRecognitionState
{
	Ready,
	Started,
	InProgress,
	Failed,
	Ended,
	Recognized = Ended,
}

public class Gesture
{
	public Vector2 Position { get; internal set; }
	public Vector2 StartPosition { get; internal set; }
	public GameObject Selection { get; internal set; }
	public GameObject StartSelection { get; internal set; }
	public RaycastHit Hit { get; internal set; }
	public GestureRecognizer Recognizer { get; internal set; }
	public GestureRecognitionState State { get; internal set; }
	public float ElapsedTime { get; internal set; }
}

public class TapGesture : Gesture
{
	public int Taps { get; internal set; }
}

public class SwipeGesture : Gesture
{
	public Vector2 Move { get; internal set; }
	public float Velocity { get; internal set; }
	public FingerGestures.SwipeDirection Direction { get; internal set; }
}

public abstract class GestureRecognizer : MonoBehaviour
{
	public bool UseSendMessage = true;
	public GameObject MessageTarget;

	public event GestureEventHandler OnGesture;

	internal void Raise(Gesture gesture, string message)
	{
		gesture.Recognizer = this;
		if (OnGesture != null)
			OnGesture(gesture);
		if (UseSendMessage)
			(MessageTarget != null ? MessageTarget : gameObject).SendMessage(message, gesture, SendMessageOptions.DontRequireReceiver);
	}
}

public class TapRecognizer : GestureRecognizer
{
}

public class SwipeRecognizer : GestureRecognizer
{
}
