/*
 * Its Update method is empty, so the component changes nothing each frame.
 */
using UnityEngine;

public class KeepGlobalRotationToZero : MonoBehaviour 
{
	void Update ()
	{
	}
}
