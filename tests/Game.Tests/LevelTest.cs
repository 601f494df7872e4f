using ElmeNex.Core.Utils;
using ObnoNex.AppManager;
using ObnoNex.blackBoard;
using ObnoNex.Menu.Loading;
using StandInPlayer;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// Base of the tests that play a level: the game booted, the level chosen on the BlackBoard as a map's level
    /// button does, the game scene loaded as the level info's play button does, frames run until a move is possible.
    /// </summary>
    public abstract class LevelTest : GameTest
    {
        protected Match3Manager Manager { get { return Singleton<Match3Manager>.Instance; } }

        protected Board Board { get { return Manager.ActiveBoard; } }

        /// <summary>With a map scene given, the level is entered from that map (which refreshes its missions first).</summary>
        protected DordaTo EnterLevel(int levelNumber, string chapter = "Jakku", string map = null)
        {
            DordaTo dordaTo = Boot();
            dordaTo.memoryCard.user.SetCurrentMap(chapter);
            if (map != null)
            {
                UnityEngine.SceneManagement.SceneManager.LoadScene(map);
                EngineHost.RunSeconds(3f);
            }
            BlackBoard blackBoard = Singleton<BlackBoard>.Instance;
            blackBoard.chapterName = chapter;
            blackBoard.LevelNumber = levelNumber;
            blackBoard.Difficulty = BlackBoard.DifficultEnum.Normal;
            blackBoard.Level = Core.Json.Levels.LevelDataController.GetAbstractLevel(dordaTo.gameLevels, chapter, levelNumber - 1);
            BlackBoard.isLoadingLevel = LoadingScreen.Instance.LoadScene(DordaTo.GAME_SCENE, ScreenOrientation.Portrait, -1, true, true);
            // Playable once the loading screen over it is gone (a finger does not get through it).
            Assert.True(EngineHost.RunUntil(() => Singleton<Match3Manager>.IsInstanceValid && Manager.logic.CanPlayerMove() && !LoadingScreen.isInstanced(), 120f),
                "level " + levelNumber + " never became playable");
            return dordaTo;
        }

        /// <summary>The tile at a cell (row 0 at the top).</summary>
        protected AbstractTile Tile(int row, int col)
        {
            AbstractBoardPiece piece = Board.boardData[row, col];
            return piece != null ? piece.Tile : null;
        }

        /// <summary>
        /// A swap of neighbours (right or down) that lines up three normal tiles (of that colour when one is given), or,
        /// with matching false, one that lines up nothing; null when there is none.
        /// </summary>
        protected (int row, int col, string dir)? FindSwap(bool matching = true, int colour = 0, System.Func<int, int, bool> where = null)
        {
            BoardData data = Board.boardData;
            for (int r = 0; r < data.numRows; r++)
            {
                for (int c = 0; c < data.numColumns; c++)
                {
                    foreach ((int dr, int dc, string dir) in new[] { (0, 1, "right"), (1, 0, "down") })
                    {
                        int r2 = r + dr, c2 = c + dc;
                        if (!data.IsValidPos(r2, c2) || (where != null && !(where(r, c) && where(r2, c2))) || Colour(r, c) < 0 || Colour(r2, c2) < 0) continue;
                        int[,] grid = new int[data.numRows, data.numColumns];
                        for (int i = 0; i < data.numRows; i++) for (int j = 0; j < data.numColumns; j++) grid[i, j] = Colour(i, j);
                        (grid[r, c], grid[r2, c2]) = (grid[r2, c2], grid[r, c]);
                        bool lined = Lined(grid, r, c, colour) || Lined(grid, r2, c2, colour);
                        if (lined == matching && (matching || (!Lined(grid, r, c, 0) && !Lined(grid, r2, c2, 0)))) return (r, c, dir);
                    }
                }
            }
            return null;
        }

        /// <summary>A normal tile's colour, or a number of its own (below 0) for anything else.</summary>
        private int Colour(int row, int col)
        {
            AbstractTile tile = Tile(row, col);
            return tile != null && tile.tileType == TileType.Normal && tile.CanBeMatched ? tile.tileColor : -1 - row * 100 - col;
        }

        protected static bool Lined(int[,] grid, int row, int col, int colour)
        {
            int c0 = grid[row, col];
            if (c0 < 0 || (colour > 0 && c0 != colour)) return false;
            int h = 1, v = 1;
            for (int j = col - 1; j >= 0 && grid[row, j] == c0; j--) h++;
            for (int j = col + 1; j < grid.GetLength(1) && grid[row, j] == c0; j++) h++;
            for (int i = row - 1; i >= 0 && grid[i, col] == c0; i--) v++;
            for (int i = row + 1; i < grid.GetLength(0) && grid[i, col] == c0; i++) v++;
            return h >= 3 || v >= 3;
        }

        /// <summary>Plays the swaps chosen (matches of the colours given first, in that order) until the level ends.</summary>
        protected void PlayOut(params int[] colours)
        {
            PlayOut(null, colours);
        }

        /// <summary>As PlayOut, the swaps chosen first among the cells where holds.</summary>
        protected void PlayOut(System.Func<int, int, bool> where, params int[] colours)
        {
            while (Manager.logic.IsPlaying)
            {
                (int row, int col, string dir)? swap = null;
                foreach (int colour in colours) swap = swap ?? FindSwap(true, colour, where);
                swap = swap ?? FindSwap(true, 0, where);
                swap = swap ?? FindSwap(true);
                Assert.True(swap != null, "no move left on the board");
                Swipe(swap.Value.row, swap.Value.col, swap.Value.dir, 0.5f);
                EngineHost.RunUntil(() => Manager.logic.CanPlayerMove() || !Manager.logic.IsPlaying, 30f);
            }
        }

        /// <summary>A finger swipe from a cell toward a neighbour, then time to settle.</summary>
        protected void Swipe(int row, int col, string direction, float seconds = 3f)
        {
            Device.Swipe(row, col, direction);
            EngineHost.RunSeconds(seconds);
        }
    }
}
