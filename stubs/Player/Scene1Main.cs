// Stand-in for the Unity player: the scene "1_Main" (DordaTo.MAIN_SCENE), the home screen. The window manager starts on
// the home window (WindowId.Splash), which the scene holds with its logo and its play, options and reset buttons.
using ObnoNex.AppManager;
using ObnoNex.UI.Windows;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace StandInPlayer
{
    public static class Scene1Main
    {
        [Scene(DordaTo.MAIN_SCENE)]
        private static void Build(Scene scene)
        {
            Make.MainCamera();
            Make.Obj<InitWindowManager>("InitWindowManager").initWindow = WindowId.Splash;

            Canvas canvas = Make.Canvas("HomeCanvas");
            GameObject window = Make.Panel(WindowId.Splash.ToString(), canvas.gameObject);
            HomeMainWindow home = window.Add<HomeMainWindow>();
            home.spriteLogo = Make.Picture(window, "Logo");
            Loc.Button(window, "PlayButton", "home_play", home.PlayButton);
            Loc.Button(window, "OptionsButton", "home_options", home.OptionsButton);
            Loc.Button(window, "ResetButton", "home_reset", home.ResetAndShutDown);
        }
    }
}
