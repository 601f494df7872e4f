// Stand-in for Camera Path Animator's CameraPath: a path through control points (local to the path's
// transform), straight between points, measured along its length.
using System.Collections.Generic;
using UnityEngine;

public class CameraPath : MonoBehaviour
{
	public List<Vector3> controlPoints = new List<Vector3>();

	public float pathLength
	{
		get
		{
			float length = 0f;
			for (int i = 1; i < controlPoints.Count; i++)
				length += Vector3.Distance(WorldPoint(i - 1), WorldPoint(i));
			return length;
		}
	}

	/// <summary>
	/// The world position at a share of the path's length (0 = first point, 1 = last point).
	/// </summary>
	public Vector3 GetPathPosition(float percentage)
	{
		if (controlPoints.Count == 0)
			return transform.position;
		float remaining = Mathf.Clamp01(percentage) * pathLength;
		for (int i = 1; i < controlPoints.Count; i++)
		{
			Vector3 from = WorldPoint(i - 1), to = WorldPoint(i);
			float segment = Vector3.Distance(from, to);
			if (remaining <= segment && segment > 0f)
				return Vector3.Lerp(from, to, remaining / segment);
			remaining -= segment;
		}
		return WorldPoint(controlPoints.Count - 1);
	}

	private Vector3 WorldPoint(int index)
	{
		return transform.TransformPoint(controlPoints[index]);
	}
}
