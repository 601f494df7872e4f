using ObnoNex.Game.WorldRepresentation.Characters.Behaviours;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>Characters on the board (a level's character collects its tiles, then acts in its turn; its crystal bomb hits a target) and battle mode.</summary>
    public class CharacterTests : LevelTest
    {
        [Fact]
        public void ACharacterThatCollectedItsTiles_ActsInItsTurn()
        {
            EnterLevel(3);
            CharacterBehaviour character = Object.FindObjectOfType<CharacterBehaviour>();
            Assert.NotNull(character);
            CollectTilesActionController collect = character.GetComponent<CollectTilesActionController>();
            Assert.Equal(3, collect.Remaining);
            bool acted = false;
            System.Action<AbstractBaseBehaviour> onAction = b => acted |= b.myCharacterBehaviour == character;
            AbstractBaseBehaviour.OnActionFinished += onAction;
            Ended += () => AbstractBaseBehaviour.OnActionFinished -= onAction;
            // Given a trail, a tile thrown from off the world's origin carries it on itself.
            ThrowFakeTileAtBaseBehaviourActor thrower = Object.FindObjectOfType<ThrowFakeTileAtBaseBehaviourActor>();
            thrower.trailFakeTilePrefab = new GameObject("Trail");
            thrower.originAnimTransform = new GameObject("Origin").transform;
            thrower.originAnimTransform.position = new Vector3(1f, 2f, 10f);
            Vector3? trailOffset = null;
            System.Action<AbstractBaseBehaviourActor, AbstractBoardPiece> onThrow = (a, p) => { Transform trail = GameObject.Find("Trail(Clone)").transform; trailOffset = trail.position - trail.parent.position; };
            AbstractBaseBehaviourActor.OnThrowFakeTile += onThrow;
            Ended += () => AbstractBaseBehaviourActor.OnThrowFakeTile -= onThrow;

            // Level 3's character wants three green tiles; then it throws a crystal bomb onto the board.
            while (!acted && Manager.logic.IsPlaying)
            {
                var swap = FindSwap(true, 2).Value;
                Swipe(swap.row, swap.col, swap.dir);
                EngineHost.RunUntil(() => acted || Manager.logic.CanPlayerMove(), 30f);
            }
            Assert.True(acted);
            Assert.Equal(Vector3.zero, trailOffset);
            Until(() => Manager.logic.CanPlayerMove());
            AbstractTile bomb = Board.boardData.GetAllTilesInBoard().FindLast(t => t.tileType == TileType.CrystalBomb);
            Assert.NotNull(bomb);

            // The bomb keeps the colour of the tile it landed on; set off, it sends its trail at a target and breaks it.
            Assert.NotEqual(0, bomb.tileColor);
            var destroyed = new System.Collections.Generic.List<AbstractTile>();
            Match3TurnDirector.OnAnyTileDestroyed += destroyed.Add;
            Ended += () => Match3TurnDirector.OnAnyTileDestroyed -= destroyed.Add;
            bomb.Destroy();
            Until(() => destroyed.Exists(t => !ReferenceEquals(t, bomb)) && Manager.logic.CanPlayerMove());

            // Won, it collects no more: it takes no turn in the end-of-level free fall.
            bool won = false, actedAfterWin = false;
            System.Action onWin = () => won = true;
            System.Action<AbstractBaseBehaviour> onStarted = b => actedAfterWin |= won && b.myCharacterBehaviour == character;
            Match3Logic.OnWinGame += onWin;
            AbstractBaseBehaviour.OnActionStarted += onStarted;
            Ended += () => { Match3Logic.OnWinGame -= onWin; AbstractBaseBehaviour.OnActionStarted -= onStarted; };
            PlayOut(2);
            Until(() => ElmeNex.Core.Utils.Singleton<WindowManager>.Instance.GetActiveWindow(WindowId.WinPopup) != null);
            Assert.False(actedAfterWin);
        }

        [Fact]
        public void ACharacterFindingNoTargetInItsZone_TakesOnlyAsManyZonePiecesAsItWants()
        {
            EnterLevel(3);
            SelectTargetsBaseBehaviourActor select = Object.FindObjectOfType<SelectTargetsBaseBehaviourActor>();
            Assert.Equal(1, select.ammountOfTargets);
            // It seeks crystal bombs in the top left 3x3 cells only; finding none there, it falls back to any piece of the zone.
            select.useAllBoard = false;
            select.targetNormalTilesWhenNoTarget = false;
            select.zoneFilters = new System.Collections.Generic.List<FilterInZone> { new FilterInZone { zone = new BoardZone(0, 0, 2, 2) } };
            select.seekTargetsData = new System.Collections.Generic.List<SpecificSenderData> { new SpecificSenderData { tileType = TileType.CrystalBomb } };
            System.Collections.Generic.List<AbstractBoardPiece> targets = null;
            System.Action<System.Collections.Generic.List<AbstractBoardPiece>> onSelected = t => targets = new System.Collections.Generic.List<AbstractBoardPiece>(t);
            SelectTargetsBaseBehaviourActor.OnTargetsSelected += onSelected;
            Ended += () => SelectTargetsBaseBehaviourActor.OnTargetsSelected -= onSelected;

            while (targets == null && Manager.logic.IsPlaying)
            {
                var swap = FindSwap(true, 2).Value;
                Swipe(swap.row, swap.col, swap.dir);
                EngineHost.RunUntil(() => targets != null || Manager.logic.CanPlayerMove(), 30f);
            }
            Assert.NotNull(targets);
            AbstractBoardPiece target = Assert.Single(targets);
            Assert.True(target.BoardPosition.row <= 2 && target.BoardPosition.col <= 2);
        }

        [Fact]
        public void InBattleMode_TheEnemyTakesItsTurnAndWinsPiecesBack()
        {
            EnterLevel(17);
            SWBattleModeWinCondition goal = Object.FindObjectOfType<SWBattleModeWinCondition>();
            BattleController battle = (BattleController)Board.abstractBoardControllers.Find(c => c is BattleController);
            Assert.Equal(20, goal.GetCurrentTilesToReach());
            bool enemyTurn = false;
            System.Action<BattleController.TurnStates> onTurn = turn => enemyTurn |= turn == BattleController.TurnStates.enemyTurn;
            BattleController.OnTurnChanged += onTurn;
            Ended += () => BattleController.OnTurnChanged -= onTurn;

            // A match on the battle pieces (rows 2 to 6) wins them for the player; then the enemy plays its own match.
            var swap = FindSwap(true, 0, (r, c) => r >= 2 && r <= 6 && c >= 1 && c <= 7).Value;
            Swipe(swap.row, swap.col, swap.dir, 0.5f);
            Until(() => enemyTurn, "the enemy never took its turn");
            Assert.True(goal.GetCurrentTilesToReach() < 20);
            Until(() => battle.turn == BattleController.TurnStates.playerTurn && Manager.logic.CanPlayerMove());
            Assert.Contains(Board.boardData.GetAllPieces(), p => p is BattleBoardPiece piece && piece.ownedBy == BattleBoardPiece.PieceOwnedBy.enemy);
            Assert.Equal(24, Manager.LoseCondition.RemainingMoves);

            // The last move played, the loss held back through the enemy's turn is seen once it is over.
            Manager.LoseCondition.RemainingMoves = 1;
            swap = FindSwap(true).Value;
            Swipe(swap.row, swap.col, swap.dir, 0.5f);
            Until(() => Manager.logic.fsm.GetCurrentState() == Manager.logic.loseConditionReachedGameState, "the lost battle never ended");
        }

        [Fact]
        public void InBattleMode_AnEnemyActingEveryOtherTurn_LetsThePlayerMoveAgainBeforeItsTurn()
        {
            EnterLevel(17);
            BattleController battle = (BattleController)Board.abstractBoardControllers.Find(c => c is BattleController);
            battle.turnsBeforeActing = 2;
            int enemyTurns = 0;
            System.Action<BattleController.TurnStates> onTurn = turn => enemyTurns += turn == BattleController.TurnStates.enemyTurn ? 1 : 0;
            BattleController.OnTurnChanged += onTurn;
            Ended += () => BattleController.OnTurnChanged -= onTurn;

            // The first move is not followed by the enemy's: it makes no move, and the player moves again.
            var swap = FindSwap(true, 0, (r, c) => r >= 2 && r <= 6 && c >= 1 && c <= 7).Value;
            Swipe(swap.row, swap.col, swap.dir);
            Until(() => Manager.logic.CanPlayerMove() && Manager.tileSwitchInput.IsInputEnabled(), "the player never got the board back");
            EngineHost.RunSeconds(3f);
            Assert.Equal(0, enemyTurns);
            Assert.Equal(24, Manager.LoseCondition.RemainingMoves);

            // The second move is.
            swap = FindSwap(true).Value;
            Swipe(swap.row, swap.col, swap.dir, 0.5f);
            Until(() => enemyTurns == 1, "the enemy never took its turn");
        }
    }
}
