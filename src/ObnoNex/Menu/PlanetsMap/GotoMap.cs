/*
 * Loads the scene named in the inspector through LoadingScreen, in portrait orientation.
 */
using UnityEngine;
using ObnoNex.Menu.Loading;

namespace ObnoNex.Menu.PlanetsMap
{
    public class GotoMap : MonoBehaviour
    {
        public string scene;
        public void LoadMap()
        {
            LoadingScreen.Instance.LoadScene(scene, ScreenOrientation.Portrait);
        }
    }
}
