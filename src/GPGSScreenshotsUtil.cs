/*
 * Keeps a 540x960 screenshot in a static texture that the Play Games downloader uses as a save's
 * cover image, refreshing it after rendering at most once every 5 seconds.
 */
using UnityEngine;

public class GPGSScreenshotsUtil : MonoBehaviour
{
	const float MIN_TIME_BETWEEN_SCREENSHOTS = 5.0f;

	public static Texture2D screenShot;	// When non-NULL, this screenshot will be displayed in the next Saved Games UI

	private float lastScreenshotTime;
    private Rect screenRect;

    void Awake()
    {
        screenShot = new Texture2D(540, 960);
        // Starting at minus the interval lets the first render capture; e.g. at Time.time 0 the
        // gap is exactly 5.
        lastScreenshotTime = -MIN_TIME_BETWEEN_SCREENSHOTS;      
        // Full screen width, with a height that keeps the 540:960 aspect; e.g. width 1080 gives
        // height 1920.
        screenRect = new Rect(0f, 0f, Screen.width, Screen.width / 540f * 960f);
    }

    /// <summary>
    /// Unity calls OnPostRender only for scripts on a camera's GameObject.
    /// </summary>
    void OnPostRender()
    {
       
        if (Time.time - lastScreenshotTime >= MIN_TIME_BETWEEN_SCREENSHOTS)
        {
            lastScreenshotTime = Time.time;

            screenShot.ReadPixels(screenRect, 0, 0);
        }
    }
}
