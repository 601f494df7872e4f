/*
 * Loads the scene named in the inspector through the shared loading screen, and ignores repeat
 * calls once a load has begun.
 */
using ObnoNex.Menu.Loading;
using UnityEngine;
using UnityEngine.UI;

public class BackToGalaxyButton : MonoBehaviour
{
    public string scene;
    private bool isLoading = false;

    public void BackToScene()
    {
        if(isLoading)
        {
            return;
        }
        LoadingScreen.Instance.LoadScene(scene, ScreenOrientation.Portrait, -1, true, true);
        isLoading = true;
    }
}
