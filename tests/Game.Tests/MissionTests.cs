using Core.Json.Missions;
using Core.Json.MissionsV2.CustomMissions;
using ElmeNex.Core.Utils;
using ObnoNex.AppManager;
using ObnoNex.blackBoard;
using ObnoNex.Missions;
using ObnoNex.UI.PopUps;
using StandInPlayer;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests
{
    /// <summary>Missions, their progress and their rewards (the shipped Jakku missions).</summary>
    public class MissionTests : LevelTest
    {
        private const string CORE = DordaTo.CORE_MEMORY_KEY;

        /// <summary>Levels won, as EndingGameState writes them.</summary>
        private static void WinLevels(DordaTo dordaTo, int count)
        {
            for (int i = 0; i < count; i++)
            {
                dordaTo.memoryCard.planetProgression.AddOrUpdateProgression(DordaTo.JAKKU_MAP, CORE, i, 3, 1000);
            }
        }

        [Fact]
        public void ACompletedMissionIsCollectedOnTheMapAndPaysTheCharactersLevelReward()
        {
            DordaTo dordaTo = Boot();
            MissionsManager missions = dordaTo.missionsManager;
            WinLevels(dordaTo, 3);
            // The map's chapter is the current one, as the droid bay makes it.
            dordaTo.memoryCard.user.SetCurrentMap(DordaTo.JAKKU_MAP);
            SceneManager.LoadScene(DordaTo.JAKKU_MAP);
            EngineHost.RunSeconds(3f);
            AbstractMission reach3 = missions.GetMission("Rey_progress_1");
            Assert.True(reach3.GetIsCompleted());
            Assert.Equal(MissionState.ACTIVE, reach3.GetState());
            int discs = dordaTo.currencyController.SoftCoins;
            string levelUp = null, finished = null;
            System.Action<string, string> onLevelUp = (character, mission) => levelUp = character;
            System.Action<string> onFinished = character => finished = character;
            MissionsManager.OnCharacterLevelUp += onLevelUp;
            MissionsManager.OnFinishCollectRewardProcess += onFinished;
            Ended += () => { MissionsManager.OnCharacterLevelUp -= onLevelUp; MissionsManager.OnFinishCollectRewardProcess -= onFinished; };

            // The map's flow opens the missions popup on the completed mission (the welcome pack's interstitial comes
            // over it and is closed); its collect button is tapped: Rey's progress popup shows her XP, then her rewards.
            Assert.Contains("popup MissionsPopup", ScreenView.Text());
            Device.Tap("InterstitialPopup/closeButton");
            EngineHost.RunSeconds(1f);
            // Opened again from its button, the popup hides the button with its count.
            Device.Tap("MissionsPopup/closeButton");
            EngineHost.RunSeconds(3f);
            Assert.NotNull(Device.Find("missionsButtonNotificationsCountText"));
            Device.Tap("missionsButton");
            EngineHost.RunSeconds(1f);
            Assert.Null(Device.Find("missionsButtonNotificationsCountText"));
            Device.Tap("Collect reward");
            Until(() => Object.FindObjectOfType<CharacterProgressPopupWindowLogic>() != null);
            Until(() => Object.FindObjectOfType<RewardsPopupWindowLogic>() != null);
            EngineHost.RunSeconds(1f);
            Assert.Contains("\"50\"", ScreenView.Text());
            Assert.Equal(discs + 50, dordaTo.currencyController.SoftCoins);

            // A tap on the rewards popup ends the sequence.
            Device.Tap("RewardsPopup/tapButton");
            Until(() => finished != null);
            Assert.Equal("Rey", finished);
            Assert.Equal("Rey", levelUp);
            Assert.Equal(MissionState.FINISHED, reach3.GetState());
            Assert.Equal(2, reach3.Character.GetLevel());
            Assert.Equal(discs + 50, dordaTo.currencyController.SoftCoins);
            // Analytics hears Rey's first mission completed, its reward collected and her level-up.
            foreach (string sent in new[] { "action.mission_complete", "action.mission_reward_collect", "action.character_level_up" })
            {
                Assert.StartsWith("Rey|1|", System.Linq.Enumerable.Last(SwrveSDK.Records, r => r.Name == sent).Payload["tier2"]);
            }
            // Nothing is left to collect: the missions button shows no count.
            Assert.Null(Device.Find("missionsButtonNotificationsCountText"));
        }

        [Fact]
        public void MissionsActivateAndCompleteWithLevelsWonAndPayTheirXpOnce()
        {
            DordaTo dordaTo = Boot();
            MissionsManager missions = dordaTo.missionsManager;
            AbstractMission unkar = missions.GetMission("Unkar_progress_1");
            AbstractMission rey2 = missions.GetMission("Rey_progress_2");

            // Unkar's first mission starts with 4 levels won and is done with 7 (activation 4, target 7).
            WinLevels(dordaTo, 2);
            Assert.Equal(MissionState.NOT_ACTIVE, unkar.GetState());
            Assert.Equal(MissionState.NOT_ACTIVE, rey2.GetState());
            WinLevels(dordaTo, 4);
            Assert.Equal(MissionState.ACTIVE, unkar.GetState());
            WinLevels(dordaTo, 6);
            Assert.Equal(2f / 3f, unkar.GetPercentageCompleted(), 3);
            Assert.False(unkar.GetIsCompleted());
            WinLevels(dordaTo, 7);
            Assert.True(unkar.GetIsCompleted());

            // Collected once: its XP levels Unkar up, a second collection gives nothing.
            int levelUps = 0;
            System.Action<string, string> onLevelUp = (character, mission) => levelUps++;
            MissionsManager.OnCharacterLevelUp += onLevelUp;
            Ended += () => MissionsManager.OnCharacterLevelUp -= onLevelUp;
            missions.SetMissionAsCollected(unkar.id);
            missions.SetMissionAsCollected(unkar.id);
            Assert.Equal(1, levelUps);
            Assert.Equal(MissionState.FINISHED, unkar.GetState());
            Assert.Equal(2, unkar.Character.GetLevel());
            Assert.Equal(0, unkar.Character.GetCurrentLevelXP());

            // Rey's second level spans 100 to 250 XP: her second mission's 150 XP fill it.
            missions.SetMissionAsCollected("Rey_progress_1");
            Assert.True(rey2.GetLevelUp());
        }

        [Fact]
        public void ACollectTilesMissionCountsTheMissionTilesOfAWonLevelAndPaysWhenComplete()
        {
            // Unkar's collect mission (2 mission tiles in level 6) is active from the start; the map sends the player in.
            // A seed whose board lets the swaps below line the mission tiles up (matches of four leave special tiles about).
            UnityEngine.Random.InitState(3);
            DordaTo dordaTo = EnterLevel(6, map: DordaTo.JAKKU_MAP);
            MissionsManager missions = dordaTo.missionsManager;
            MissionCollectTiles collect = (MissionCollectTiles)missions.GetMission("Unkar_collect_1");
            Assert.Equal(MissionState.ACTIVE, collect.GetState());

            // Level 6 makes no mission tiles: the mission keeps some on the board; swaps line them up or fire a special
            // tile (matches of four make them) whose line holds them.
            while (missions.GetCurrentCollectedTilesNotSaved() < 2 && Manager.LoseCondition.RemainingMoves > 3)
            {
                var swap = (MissionSwap() ?? FindSwap(true, 0, Near) ?? FindSwap()).Value;
                Swipe(swap.row, swap.col, swap.dir, 0.5f);
                EngineHost.RunUntil(() => Manager.logic.CanPlayerMove() || !Manager.logic.IsPlaying, 30f);
            }
            Assert.Equal(2, missions.GetCurrentCollectedTilesNotSaved());
            Assert.Equal(0, collect.GetTileTypesCollected()[0].count);

            // Counted when the level is won: the mission is complete.
            PlayOut(5);
            Until(() => Singleton<BlackBoard>.Instance.isWin);
            Assert.Equal(2, collect.GetTileTypesCollected()[0].count);
            Assert.True(collect.GetIsCompleted());

            // Back on the map, the map's missions step flies the tile into the mission, whose bar moves on.
            SceneManager.LoadScene(DordaTo.JAKKU_MAP);
            EngineHost.RunSeconds(3f);
            bool flown = false, shown = false;
            System.Action onFlown = () => flown = true, onShown = () => shown = true;
            CollectTilesReward.OnFinishedMovement += onFlown;
            MissionsManager.OnFinishMapMissionsProcess += onShown;
            Ended += () => { CollectTilesReward.OnFinishedMovement -= onFlown; MissionsManager.OnFinishMapMissionsProcess -= onShown; };
            missions.ExecuteMapMissionsProcess(true, true, true);
            Until(() => flown && shown && collect.GetPercentagePrevious() == 1f);
        }

        [Fact]
        public void ACompletedCollectTilesMissionNotYetCollectedPutsNoMoreMissionTilesInItsLevel()
        {
            // Unkar's collect mission got its 2 tiles on an earlier start, but its reward is not collected: it stays active.
            DordaTo dordaTo = Boot();
            ((MissionCollectTiles)dordaTo.missionsManager.GetMission("Unkar_collect_1")).AddTileTypesCollected(
                new System.Collections.Generic.List<CollectTileData> { new CollectTileData(TileType.MissionTile, 0, 2) });
            dordaTo.SaveGame(true);
            Restart.QuitAndStartAgain();

            // Its level 6, entered from the map, makes no mission tiles, before or after a move.
            dordaTo = EnterLevel(6, map: DordaTo.JAKKU_MAP);
            MissionCollectTiles collect = (MissionCollectTiles)dordaTo.missionsManager.GetMission("Unkar_collect_1");
            Assert.True(collect.GetIsCompleted());
            Assert.Equal(MissionState.ACTIVE, collect.GetState());
            Assert.Null(GameObject.Find(MissionsManager.GO_NAME_MISSION_SPAWNER));
            var swap = FindSwap().Value;
            Swipe(swap.row, swap.col, swap.dir, 0.5f);
            EngineHost.RunUntil(() => Manager.logic.CanPlayerMove(), 30f);
            Assert.DoesNotContain(Board.boardData.GetAllTilesInBoard(), tile => tile != null && tile.tileType == TileType.MissionTile);
        }

        /// <summary>Whether a cell is at most three steps from a mission tile or a special tile.</summary>
        private bool Near(int row, int col)
        {
            foreach (AbstractTile tile in Board.boardData.GetAllTilesInBoard())
                if (tile != null && (tile.tileType == TileType.MissionTile || tile.isTrigger) && tile.BoardPiece != null
                    && System.Math.Abs(tile.BoardPiece.BoardPosition.row - row) + System.Math.Abs(tile.BoardPiece.BoardPosition.col - col) <= 3) return true;
            return false;
        }

        /// <summary>
        /// A swap of neighbours (right or down) that lines a mission tile up with two tiles of its colour, or a line tile
        /// (it matches by its colour) whose line holds a mission tile, or null.
        /// </summary>
        private (int row, int col, string dir)? MissionSwap()
        {
            BoardData data = Board.boardData;
            int[,] grid = new int[data.numRows, data.numColumns];
            bool[,] mission = new bool[data.numRows, data.numColumns];
            for (int r = 0; r < data.numRows; r++)
                for (int c = 0; c < data.numColumns; c++)
                {
                    AbstractTile tile = Tile(r, c);
                    mission[r, c] = tile != null && tile.tileType == TileType.MissionTile;
                    grid[r, c] = tile != null && (mission[r, c] || tile.tileType == TileType.Normal) ? tile.tileColor : -1 - r * 100 - c;
                }
            // A line tile goes off when matched and clears its row or column with the mission tiles in it.
            bool[,] fires = new bool[data.numRows, data.numColumns];
            for (int r = 0; r < data.numRows; r++)
                for (int c = 0; c < data.numColumns; c++)
                {
                    AbstractTile tile = Tile(r, c);
                    if (tile == null || (tile.tileType != TileType.HorizontalDirectional && tile.tileType != TileType.VerticalDirectional)) continue;
                    for (int k = 0; k < System.Math.Max(data.numRows, data.numColumns); k++)
                        fires[r, c] |= tile.tileType == TileType.HorizontalDirectional ? k < data.numColumns && mission[r, k] : k < data.numRows && mission[k, c];
                    if (fires[r, c]) grid[r, c] = tile.tileColor;
                }
            for (int r = 0; r < data.numRows; r++)
                for (int c = 0; c < data.numColumns; c++)
                    foreach ((int r2, int c2, string dir) in new[] { (r, c + 1, "right"), (r + 1, c, "down") })
                    {
                        if (!data.IsValidPos(r2, c2) || grid[r, c] < 0 || grid[r2, c2] < 0) continue;
                        (grid[r, c], grid[r2, c2], mission[r, c], mission[r2, c2], fires[r, c], fires[r2, c2]) = (grid[r2, c2], grid[r, c], mission[r2, c2], mission[r, c], fires[r2, c2], fires[r, c]);
                        bool lined = false;
                        for (int i = 0; i < data.numRows && !lined; i++)
                            for (int j = 0; j < data.numColumns && !lined; j++) lined = (mission[i, j] || fires[i, j]) && Lined(grid, i, j, 0);
                        (grid[r, c], grid[r2, c2], mission[r, c], mission[r2, c2], fires[r, c], fires[r2, c2]) = (grid[r2, c2], grid[r, c], mission[r2, c2], mission[r, c], fires[r2, c2], fires[r, c]);
                        if (lined) return (r, c, dir);
                    }
            return null;
        }
    }
}
