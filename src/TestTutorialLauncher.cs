/*
 * Launcher that plays its tutorial items every time the configured key, Y by default, is pressed.
 */
using UnityEngine;

public class TestTutorialLauncher : AbstractTutorialLauncher
{
	public KeyCode key = KeyCode.Y;

	private void Update()
	{
		if(Input.GetKeyDown(key))
		{
			PlayTutorialItems();
		}
	}
}
