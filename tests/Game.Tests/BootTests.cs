using ObnoNex.AppManager;
using Xunit;

namespace Game.Tests
{
    /// <summary>Job 1: DordaTo boots from the first scene to isReady with the shipped data.</summary>
    public class BootTests : GameTest
    {
        [Fact]
        public void TheFirstSceneBootsDordaToToReady()
        {
            bool readyEvent = false;
            DordaTo.OnDordaToReady += () => readyEvent = true;
            DordaTo dordaTo = Boot();
            Assert.True(readyEvent);
            Assert.NotNull(dordaTo.configuration);
            Assert.NotNull(dordaTo.gameLevels);
            Assert.True(dordaTo.gameChapters.ContainsKey(DordaTo.JAKKU_MAP));
            Assert.NotNull(dordaTo.memoryCard.user);
        }
    }
}
