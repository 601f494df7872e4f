// Stand-in for the Unify Community "Interpolate" script: a Catmull-Rom spline through the given points.
using System.Collections.Generic;
using UnityEngine;

public static class Interpolate
{
	/// <summary>
	/// The nodes in order with `slices` spline points between each pair; with loop, the curve closes
	/// back to the first node. End tangents repeat the end nodes.
	/// </summary>
	public static IEnumerable<Vector3> NewCatmullRom(Vector3[] nodes, int slices, bool loop)
	{
		int count = nodes == null ? 0 : nodes.Length;
		if (count == 0)
			yield break;
		yield return nodes[0];
		int segments = loop ? count : count - 1;
		for (int i = 0; i < segments; i++)
		{
			Vector3 p0 = Node(nodes, i - 1, loop), p1 = Node(nodes, i, loop), p2 = Node(nodes, i + 1, loop), p3 = Node(nodes, i + 2, loop);
			for (int j = 1; j <= slices; j++)
				yield return CatmullRom(p0, p1, p2, p3, (float)j / (slices + 1));
			yield return p2;
		}
	}

	private static Vector3 Node(Vector3[] nodes, int index, bool loop)
	{
		int count = nodes.Length;
		if (loop)
			return nodes[((index % count) + count) % count];
		return nodes[Mathf.Clamp(index, 0, count - 1)];
	}

	private static Vector3 CatmullRom(Vector3 p0, Vector3 p1, Vector3 p2, Vector3 p3, float t)
	{
		float t2 = t * t, t3 = t2 * t;
		return 0.5f * (2f * p1 + (p2 - p0) * t + (2f * p0 - 5f * p1 + 4f * p2 - p3) * t2 + (3f * p1 - p0 - 3f * p2 + p3) * t3);
	}
}
