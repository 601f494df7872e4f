/*
 * Hands the inspector-set url to Unity's Application.OpenURL when GoTo runs.
 */
using UnityEngine;

public class GoToUrl : MonoBehaviour {
	public string url;

	public void GoTo(){
		Application.OpenURL(url);
	}
}
