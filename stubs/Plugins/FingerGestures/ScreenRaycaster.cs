// Stand-in for FingerGestures' ScreenRaycaster: picks what a screen point touches by a physics ray from
// its cameras (all live cameras, highest depth first, when none is set), skipping the ignored layers.
using System.Collections.Generic;
using UnityEngine;

public class ScreenRaycaster : MonoBehaviour
{
	public Camera[] Cameras;
	public LayerMask IgnoreLayerMask;

	public bool Raycast(Vector2 screenPos, out RaycastHit hit)
	{
		return Cast(Cameras, IgnoreLayerMask.value, screenPos, out hit);
	}

	// The first live raycaster decides; without one, every live camera is tried.
	internal static GameObject Pick(Vector2 screenPos, out RaycastHit hit)
	{
		ScreenRaycaster raycaster = FindObjectOfType<ScreenRaycaster>();
		bool found = raycaster != null ? raycaster.Raycast(screenPos, out hit) : Cast(null, 0, screenPos, out hit);
		return found ? hit.collider.gameObject : null;
	}

	private static bool Cast(Camera[] given, int ignoreMask, Vector2 screenPos, out RaycastHit hit)
	{
		var cameras = new List<Camera>(given != null && given.Length > 0 ? given : FindObjectsOfType<Camera>());
		cameras.RemoveAll(c => c == null || !c.isActiveAndEnabled);
		cameras.Sort((a, b) => b.depth.CompareTo(a.depth));
		foreach (Camera camera in cameras)
		{
			if (Physics.Raycast(camera.ScreenPointToRay(screenPos), out hit, float.PositiveInfinity, ~ignoreMask))
				return true;
		}
		hit = default(RaycastHit);
		return false;
	}
}
