/*
 * Mask step shown or hidden by activating its own game object.
 */
using UnityEngine;

public class MaskStep : MonoBehaviour {
	public void PlayStep(){
		gameObject.SetActive(true);
	}
	public void StopStep(){
		gameObject.SetActive(false);
	}
}
