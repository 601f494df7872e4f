/*
 * Unity component that holds a key code and music clip as fields.
 */
using UnityEngine;

public class TestAudio : MonoBehaviour 
{
	public KeyCode activateOnKeyCode;
	public AudioClip music;

	void Update() {
	}	
}
