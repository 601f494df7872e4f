using ObnoNex.AppManager;
using UnityEngine;

namespace Game.Tests
{
    /// <summary>The player quits the game (PlayerPrefs are saved) and starts it again: saved data kept, a new world to boot.</summary>
    internal static class Restart
    {
        internal static void QuitAndStartAgain()
        {
            EngineHost.SendApplicationQuit();
            EngineHost.Reset();
            typeof(DordaTo).GetProperty("isReady").SetValue(null, false);
            StandInPlayer.Scenes.Install();
        }
    }
}
