using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Fits its camera to the screen's shape: an orthographic camera keeps targetWidth world units
/// across (never less than minOrthographicSize), a perspective one keeps its horizontal field
/// (targetHorizontalFov). When every ResizeCamera of the scene has resized (on Start and when the
/// screen changes size), OnAllCamerasResized is raised: world positions seen through the cameras are
/// then final.
/// </summary>
[RequireComponent(typeof(Camera))]
public class ResizeCamera : MonoBehaviour
{
	public static event Action OnAllCamerasResized;

	private static readonly List<ResizeCamera> allCameras = new List<ResizeCamera>();

	public float targetWidth = 10f;
	public float minOrthographicSize = 5f;
	public float targetHorizontalFov = 60f;

	private Camera myCamera;
	private int lastWidth = -1;
	private int lastHeight = -1;
	private bool resized;

	private void Awake()
	{
		myCamera = GetComponent<Camera>();
		allCameras.Add(this);
	}

	private void OnDestroy()
	{
		allCameras.Remove(this);
	}

	private void Start()
	{
		Resize();
	}

	private void LateUpdate()
	{
		if (Screen.width != lastWidth || Screen.height != lastHeight)
		{
			Resize();
		}
	}

	public void Resize()
	{
		lastWidth = Screen.width;
		lastHeight = Screen.height;
		float aspect = lastHeight > 0 ? (float)lastWidth / lastHeight : 1f;
		if (myCamera != null && aspect > 0f)
		{
			if (myCamera.orthographic)
			{
				myCamera.orthographicSize = Mathf.Max(minOrthographicSize, targetWidth * 0.5f / aspect);
			}
			else
			{
				float halfHorizontal = targetHorizontalFov * 0.5f * Mathf.Deg2Rad;
				myCamera.fieldOfView = 2f * Mathf.Atan(Mathf.Tan(halfHorizontal) / aspect) * Mathf.Rad2Deg;
			}
		}
		resized = true;

		if (allCameras.TrueForAll(c => c == null || c.resized) && OnAllCamerasResized != null)
		{
			OnAllCamerasResized();
		}
	}
}
