/*
 * Drives two Animator flags from the screen shape. The flags are set in Start and again whenever
 * OrientationListener reports an orientation change. The subscription is removed in OnDestroy.
 */
using UnityEngine;

namespace ObnoNex.UI
{
    public class iPadPortraitLayout : MonoBehaviour
    {
        Animator myAnimator;

        void Start()
        {
            myAnimator = GetComponent<Animator>();

            OrientationListener.OnOrientationChanged += HandleOnOrientationChanged;
            float aspectRatio = (float)Screen.width / (float)Screen.height;
            SetLayoutLogic(aspectRatio);
        }

        void HandleOnOrientationChanged(ScreenOrientation newOrientation)
        {
            float aspectRatio = (float)Screen.width / (float)Screen.height;
            SetLayoutLogic(aspectRatio);
        }

        void SetLayoutLogic(float aspectRatio)
        {
            // The width-to-height ratio must lie in [0.7, 1). For example, 768x1024 gives 0.75 and
            // sets the flag, while 1080x1920 gives 0.5625 and 1024x768 gives 1.33, and neither
            // does.
            bool iPadPortraitLogic = aspectRatio >= 0.7f && aspectRatio < 1f;
            myAnimator.SetBool("iPadPortraitLayout", iPadPortraitLogic);
            // Landscape is true when the width is at least the height, so a square screen counts
            // as landscape.
            myAnimator.SetBool("Landscape", Screen.width >= Screen.height);
        }

        void OnDestroy()
        {
            OrientationListener.OnOrientationChanged -= HandleOnOrientationChanged;
        }
    }

}
