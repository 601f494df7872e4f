using UnityEngine;
using ElmeNex.Core.Utils;

/// <summary>
/// Layer helpers of the tutorials, by layer name (an unknown name leaves the layers as they are).
/// </summary>
public static class TutorialsUtils
{
	public static void ChangeLayersRecursively(Transform root, string layerName)
	{
		if (root != null)
		{
			root.gameObject.SetLayerRecursively(layerName);
		}
	}

	public static void SetLayerRecursively(this GameObject gameObject, string layerName)
	{
		int layer = LayerMask.NameToLayer(layerName);
		if (gameObject != null && layer >= 0)
		{
			gameObject.SetLayerRecursively(layer);
		}
	}
}
