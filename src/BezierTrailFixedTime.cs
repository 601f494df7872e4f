/*
 * Flies origin along a quadratic Bezier curve for a fixed duration, with parameters[0] as the
 * control point. The start and end points are carried from the camera in parameters[1] into the
 * camera in parameters[2], and the end point is recomputed each frame so a moving destination is
 * followed. The loop stops once the timer passes 1 or either transform is destroyed.
 */
using System.Collections;
using UnityEngine;

public class BezierTrailFixedTime : AbstractTrail 
{
	public override IEnumerator MoveTrail(Transform origin, Transform destination, float t, params object[] parameters) 
	{
		float timer = 0;
		Vector3 middlePosition = (Vector3)parameters[0];
		Vector3 initPosition = OrtographicToScreen(origin.position, (Camera)parameters[2], (Camera)parameters[1]);
		Vector3 finishPosition = OrtographicToScreen(destination.position, (Camera)parameters[2], (Camera)parameters[1]);

		while(timer <= 1 && origin != null && destination != null)
		{
			// t is the duration in seconds: with t = 0.5 the timer gains twice the frame time, so
			// the flight lasts about half a second.
			timer += Time.deltaTime * 1 / t;
			if (origin != null) {
				if (destination != null){
					origin.position = Bezier(initPosition, middlePosition, OrtographicToScreen(destination.position, (Camera)parameters[2], (Camera)parameters[1]), timer);
				}else{
					origin.position = Bezier(initPosition, middlePosition, finishPosition, timer);
				}
			}
			yield return null;
		}
	}

	private Vector3 Bezier(Vector3 p0, Vector3 p1, Vector3 p2, float time)
	{
		return (Mathf.Pow((1-time),2) * p0) + (2*(1-time)*time * p1) + (Mathf.Pow(time,2) * p2);
	}

	/// <summary>
	/// Projects a world point to screen coordinates through ortographicCamera, then back into world
	/// space through perspectiveCamera.
	/// </summary>
	public Vector3 OrtographicToScreen(Vector3 position, Camera perspectiveCamera, Camera ortographicCamera)
	{
		return perspectiveCamera.ScreenToWorldPoint(ortographicCamera.WorldToScreenPoint(position));
	}
}
