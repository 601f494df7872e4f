using UnityEngine;

namespace ObnoNex.UI
{
    /// <summary>
    /// This script will enable the object to which this script it's attach when the screen changed the aspect ratio between landscape and portrait
    /// You must assing the game objects to be affected in the "Objects" parameter
    /// </summary>
    public class EnableOnAspectRatio : MonoBehaviour
    {
        /// <summary>
        /// True shows the objects when width is at least height; false shows them only when height
        /// exceeds width.
        /// </summary>
        public bool enableOnLandscape;

        public GameObject[] objects;

        // Use this for initialization
        void Start()
        {
            // Applied once at start, then again on each orientation change until destroyed.
            OrientationListener.OnOrientationChanged += HandleOnOrientationChanged;
            EnableObjectOnAspectRatio();
        }

        private void EnableObjectOnAspectRatio()
        {
            // A square screen counts as landscape.
            if (Screen.height > Screen.width)
            {
                foreach (GameObject obj in objects)
                {
                    obj.SetActive(!enableOnLandscape);
                }
            }
            else
            {
                foreach (GameObject obj in objects)
                {
                    obj.SetActive(enableOnLandscape);
                }
            }
        }

        void HandleOnOrientationChanged(ScreenOrientation newOrientation)
        {
            EnableObjectOnAspectRatio();
        }

        private void OnDestroy()
        {
            OrientationListener.OnOrientationChanged -= HandleOnOrientationChanged;
        }
    }
}
