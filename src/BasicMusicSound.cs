using UnityEngine;

/// <summary>
/// Holds a music clip reference for the inspector only.
/// </summary>
public class BasicMusicSound : MonoBehaviour {
	[Header("Reference Objects")]
	public AudioClip musicClip;
	// Use this for initialization
	void Start () {
	}
}
