using ElmeNex.Core.Utils;
using ObnoNex.AppManager;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests
{
    /// <summary>The board data acquisition tester plays a level by itself with the moves set to the maximum.</summary>
    public class DebugToolsTests : GameTest
    {
        [Fact]
        public void TheAutoMatcherPlaysTheLevelAndItsMovesAreCounted()
        {
            Boot();
            SWBoardDataAcquisitionController controller = null;
            int moves = 0;
            System.Action<AbstractTile, AbstractTile> onMove = (first, second) => moves++;
            Match3TurnDirector.OnNewMove += onMove;
            try
            {
                // The tester as the inspector holds it: the controller (kept across scenes after a frame) with its auto-matcher.
                GameObject go = new GameObject("BoardDataAcquisition");
                go.SetActive(false);
                SWAutoMatcherTesterForDatAcquisition matcher = go.AddComponent<SWAutoMatcherTesterForDatAcquisition>();
                matcher.switchesBeforeStoppingForStableBoard = 1;
                matcher.maxSwitchesAtTheSameTime = 1;
                matcher.secondsBeforeTestCanFinish = 60f;
                controller = go.AddComponent<SWBoardDataAcquisitionController>();
                StandInPlayer.Make.Serialized(controller, "autoMatcherTesterForDatAcquisition", matcher);
                controller.autoplay = true;
                controller.setMovesToMax = true;
                go.SetActive(true);
                EngineHost.Step();

                SceneManager.LoadScene(DordaTo.GAME_SCENE);
                EngineHost.RunSeconds(10f);
                LoseMoves loseMoves = Singleton<Match3Manager>.Instance.LoseCondition;
                Assert.True(moves >= 3, "moves played: " + moves);
                Assert.Equal(int.MaxValue - moves, loseMoves.RemainingMoves);
                // The tester holds the level open: it is neither won nor lost while it plays.
                Assert.True(Singleton<Match3Manager>.Instance.WinConditions.IsLocked);
            }
            finally
            {
                Match3TurnDirector.OnNewMove -= onMove;
                // The tool never lets go of the game's static events by itself (it runs until the app stops).
                typeof(SWBoardDataAcquisitionController).GetMethod("UnsubscribeBoardEvents", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Invoke(controller, null);
            }
        }
    }
}
