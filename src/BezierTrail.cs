/*
 * Moves origin along a quadratic Bezier curve from where it started, bent toward the control point
 * in parameters[0], to the destination's live position, then snaps it onto the destination unless
 * origin was destroyed.
 */
using System.Collections;
using UnityEngine;

public class BezierTrail : AbstractTrail 
{
	public override IEnumerator MoveTrail(Transform origin, Transform destination, float t, params object[] parameters) 
	{
		float timer = 0;
		Vector3 middlePosition = (Vector3)parameters[0];
		Vector3 initPosition = origin.position;

		while(timer < 1 && origin != null)
		{
			// t is a rate, not a duration: with t = 2 the timer reaches 1 after about half a
			// second.
			timer += Time.deltaTime * t;
			origin.position = Bezier(initPosition, middlePosition, destination.position, timer);
			yield return null;
		}

		if (origin != null)
			origin.position = destination.position;
	}

	/// <summary>
	/// At time 0.5 the weights are 0.25, 0.5 and 0.25, so the point lies halfway between p1 and the
	/// midpoint of p0 and p2.
	/// </summary>
	private Vector3 Bezier(Vector3 p0, Vector3 p1, Vector3 p2, float time)
	{
		return (Mathf.Pow((1-time),2) * p0) + (2*(1-time)*time * p1) + (Mathf.Pow(time,2) * p2);
	}
}
