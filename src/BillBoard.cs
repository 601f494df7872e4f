/*
 * Turns this object every frame, after movement, to face the camera transform's position.
 */
using UnityEngine;

public class BillBoard : MonoBehaviour 
{
	public Transform cameraTransform;
	public Vector3 worldUp;

	private void Reset () {
		worldUp = Vector3.up;
	}

	void LateUpdate()
	{
		transform.LookAt(cameraTransform.position, worldUp);
	}
}
