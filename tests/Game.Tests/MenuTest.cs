using ElmeNex.Core.Utils;
using ObnoNex.AppManager;
using ObnoNex.blackBoard;
using ObnoNex.DroidBay;
using ObnoNex.Maps;
using ObnoNex.Menu.Loading;
using StandInPlayer;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// Base of the tests that walk the menus as a player does, from the boot through the age gate, the home
    /// screen and the droid bay to the planet map, with taps on the screen's buttons.
    /// </summary>
    public abstract class MenuTest : GameTest
    {
        protected MenuTest()
        {
            // Static: a level started by an earlier test would block the next one.
            BlackBoard.isLoadingLevel = false;
        }

        protected static WindowManager Windows
        {
            get { return Singleton<WindowManager>.Instance; }
        }

        protected static bool Shows(WindowId id)
        {
            return Singleton<WindowManager>.IsInstanceValid && Windows.Initialized && Windows.GetActiveWindow(id) != null;
        }

        /// <summary>Taps once the windows have settled (a tap during a window's transition is dropped, as on a device).</summary>
        protected static void Tap(string target)
        {
            EngineHost.RunUntil(() => !Singleton<WindowManager>.IsInstanceValid || !Windows.Initialized || Windows.IsReady, 10f);
            Assert.NotNull(Device.Find(target));
            Device.Tap(target);
            EngineHost.RunSeconds(0.5f);
        }

        /// <summary>The device's back key, once the windows have settled.</summary>
        protected static void PressBack()
        {
            EngineHost.RunUntil(() => Windows.IsReady, 10f);
            Device.Key("Escape");
            EngineHost.RunSeconds(0.5f);
        }

        protected static void WaitFor(string what, System.Func<bool> done)
        {
            Assert.True(EngineHost.RunUntil(done, 60f), what);
        }

        /// <summary>Boots (a later start) and waits for the age keypad of scene 1_AgeGate.</summary>
        protected void ToAgeGate()
        {
            BootReturning();
            WaitFor("age gate", () => SceneManager.GetActiveScene().name == DordaTo.AGEGATE_SCENE && Shows(WindowId.AgeConfirmMain));
        }

        /// <summary>
        /// Accepts the terms (their toggle is drawn unticked: one tick), enters an age of 25 and waits for the home screen.
        /// </summary>
        protected void ToHome()
        {
            ToAgeGate();
            Tap("AcceptToggle");
            Tap("2");
            Tap("5");
            Tap("introButton");
            WaitFor("home screen", () => SceneManager.GetActiveScene().name == DordaTo.MAIN_SCENE && Shows(WindowId.Splash)
                && !LoadingScreen.isInstanced());
        }

        protected void ToDroidBay()
        {
            ToHome();
            Tap("PlayButton");
            WaitFor("droid bay", () => Singleton<DroidBayFSM>.IsInstanceValid && Shows(WindowId.DroidBayMain)
                && Singleton<DroidBayFSM>.Instance.IsFsmInDroidBayState() && !LoadingScreen.isInstanced());
        }

        /// <summary>Picks the first memory (Jakku) in the droid bay and waits for its map.</summary>
        protected void ToMap()
        {
            ToDroidBay();
            Tap("goButton");
            WaitFor("map", () => Singleton<MapController>.IsInstanceValid && Shows(WindowId.MapMain)
                && Singleton<DroidBayFSM>.Instance.IsFsmInPlanetState());
            EngineHost.RunSeconds(1f);
        }
    }
}
