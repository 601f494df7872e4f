using System.Reflection;
using ObnoNex.AppManager;
using StandInPlayer;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// Base of the tests that need the game booted as the player boots it: the first scene built by
    /// the player's scene builders, frames run until DordaTo is ready.
    /// </summary>
    public abstract class GameTest : TestWorld
    {
        protected GameTest()
        {
            // isReady is static: a boot of an earlier test would keep a new DordaTo from booting.
            typeof(DordaTo).GetProperty("isReady").SetValue(null, false);
            Scenes.Install();
        }

        protected DordaTo Boot()
        {
            SceneManager.LoadScene(Scenes.First);
            Assert.True(EngineHost.RunUntil(() => DordaTo.isReady, 120f), "boot: " + StandInPlayer.Boot.Why);
            return DordaTo.Instance;
        }

        /// <summary>A later start: the first-time experience (Level 0 and the map's intro) was played on an earlier one.</summary>
        protected DordaTo BootReturning()
        {
            DordaTo dordaTo = Boot();
            dordaTo.memoryCard.planetProgression.AddOrUpdateProgression(DordaTo.JAKKULEVEL0_MAP, DordaTo.CORE_MEMORY_KEY, 0, 1, 1000);
            dordaTo.memoryCard.planetProgression.AddOrUpdateProgression(DordaTo.JAKKULEVEL0_MAP, DordaTo.CORE_MEMORY_KEY, 1, 1, 1000);
            dordaTo.SaveGame(true);
            Restart.QuitAndStartAgain();
            return Boot();
        }

        /// <summary>Runs frames until done holds, at most a minute of the game's time.</summary>
        protected static void Until(System.Func<bool> done, string what = null)
        {
            Assert.True(EngineHost.RunUntil(done, 60f), what);
        }
    }
}
