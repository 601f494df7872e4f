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
    }
}
