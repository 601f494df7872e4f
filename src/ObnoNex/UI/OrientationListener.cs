using System;
using UnityEngine;

namespace ObnoNex.UI
{
    /// <summary>
    /// Watches the screen and raises OnOrientationChanged when it turns between portrait and
    /// landscape (width and height swap which one is larger).
    /// </summary>
    public class OrientationListener : MonoBehaviour
    {
        public static event Action<ScreenOrientation> OnOrientationChanged;

        private bool landscape;

        private void Awake()
        {
            landscape = Screen.width >= Screen.height;
        }

        private void Update()
        {
            bool nowLandscape = Screen.width >= Screen.height;
            if (nowLandscape != landscape)
            {
                landscape = nowLandscape;
                if (OnOrientationChanged != null)
                {
                    OnOrientationChanged(landscape ? ScreenOrientation.LandscapeLeft : ScreenOrientation.Portrait);
                }
            }
        }
    }
}
