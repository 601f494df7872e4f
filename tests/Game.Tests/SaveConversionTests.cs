using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// The level conversion of saves from before 3.17.0: a chapter maps its game levels to the
    /// levels they were saved under.
    /// </summary>
    public class SaveConversionTests
    {
        [Fact]
        public void ChapterConversionMapsALevelAndAnswersMinusOneOtherwise()
        {
            var chapter = new ChapterConversion
            {
                chapterName = "Jakku",
                levelsConversion = new[]
                {
                    new LevelConversion { gameLevel = 3, convertedLevel = 5 },
                    new LevelConversion { gameLevel = 3, convertedLevel = 9 },
                },
            };
            Assert.Equal(5, chapter.GetLevelConversion(3));
            Assert.Equal(-1, chapter.GetLevelConversion(4));
            Assert.Equal(-1, new ChapterConversion().GetLevelConversion(3));
        }
    }
}
