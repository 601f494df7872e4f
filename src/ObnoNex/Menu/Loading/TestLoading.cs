/*
 * Debug helper that, on the number keys 1, 2 and 3, asks LoadingScreen to load the cinematic test,
 * the map or the home scene in portrait, with the tip shown and auto-activation on.
 */
using UnityEngine;

namespace ObnoNex.Menu.Loading
{
	public class TestLoading : MonoBehaviour
    {
        void Update()
        {
            if (Input.GetKeyDown(KeyCode.Alpha1))
            {
                LoadCinematic();
            }

            if (Input.GetKeyDown(KeyCode.Alpha2))
            {
                LoadMap();
            }
            if (Input.GetKeyDown(KeyCode.Alpha3))
            {
                LoadIntro();
            }
        }

        public void LoadCinematic()
        {
            // The call returns false and does nothing if a load is already in progress.
            LoadingScreen.Instance.LoadScene("Cinematic Test", ScreenOrientation.Portrait, -1, true, true);
        }

        public void LoadMap()
        {
            LoadingScreen.Instance.LoadScene("Map_Tatooine", ScreenOrientation.Portrait, -1, true, true);
        }

        public void LoadIntro()
        {
            LoadingScreen.Instance.LoadScene("Home", ScreenOrientation.Portrait, -1, true, true);
        }
	}
}
