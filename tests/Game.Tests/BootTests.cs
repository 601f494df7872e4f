/*
 * Boots the game from its splash scene with a counter on the static OnDordaToReady. After one more
 * simulated second it checks that the event fired exactly once, that gameChapters holds JAKKU_MAP,
 * that this is the first recorded boot and that lives are full. The finally detaches the counter
 * from the static event.
 */
using ObnoNex.AppManager;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>DordaTo boots from the splash scene (external data, save game, controllers) up to isReady and OnDordaToReady.</summary>
    public class BootTests : GameTest
    {
        [Fact]
        public void TheSplashSceneBootsTheGameOnceWithItsDataAndItsSaveGame()
        {
            int ready = 0;
            System.Action onReady = () => ready++;
            DordaTo.OnDordaToReady += onReady;
            try
            {
                DordaTo dordaTo = Boot();
                EngineHost.RunSeconds(1f);
                Assert.Equal(1, ready);
                Assert.True(dordaTo.gameChapters.ContainsKey(DordaTo.JAKKU_MAP));
                Assert.Equal(1, dordaTo.memoryCard.user.GetBootTimes());
                Assert.Equal(dordaTo.healthController.MaxLives, dordaTo.healthController.GetLivesLeft());
            }
            finally
            {
                DordaTo.OnDordaToReady -= onReady;
            }
        }
    }
}
