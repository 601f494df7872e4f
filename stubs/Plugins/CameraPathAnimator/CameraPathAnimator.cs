// Stand-in for Camera Path Animator's CameraPathAnimator: moves the animated object to a point of its
// CameraPath; currentTime is the animation time (seconds) at that point.
using UnityEngine;

public class CameraPathAnimator : MonoBehaviour
{
	public CameraPath cameraPath;
	public Transform animationObject;

	/// <summary>
	/// Seconds the animation takes over the whole path.
	/// </summary>
	public float animationTime = 10f;

	private float percentage;

	public float currentTime
	{
		get { return percentage * animationTime; }
	}

	/// <summary>
	/// Jumps to a share of the path (0..1) and places the animated object there.
	/// </summary>
	public void Seek(float value)
	{
		percentage = Mathf.Clamp01(value);
		if (cameraPath != null && animationObject != null)
			animationObject.position = cameraPath.GetPathPosition(percentage);
	}

	private void Awake()
	{
		if (cameraPath == null)
			cameraPath = GetComponent<CameraPath>();
	}
}
