/*
 * Moves tiles along configured conveyor belt lines, catching up on player moves whenever the board
 * settles. When the board renderer finishes setup, it adds a ConveyorBeltBehavior to each
 * configured cell and groups them into lines. Each move increments a counter. The prioritised
 * stable-board callback then waits for a stable, non-reshuffling board, locks input, runs one belt
 * step per counted move and hands control back. After a win or loss it stops moving but still
 * calls the finish callback, so the stable-board chain continues.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using ElmeNex.Core.Utils;

[PriorizedStableBoard]
public class ConveyorBeltController : MonoBehaviour
{
    public enum ConveyorBeltSense
    {
        None,
        Left,
        Top,
        Right,
        Bottom
    }
    public List<ConveyorBeltConfiguration> conveyorBeltsData;
    

    public ConveyorBeltBoardPieceRenderer rendererPrefab;
    
    
    /// <summary>
    /// Set on an immediate win or loss, and blocks further belt steps.
    /// </summary>
    private bool isFinished;

    /// <summary>
    /// Moves not yet turned into belt steps.
    /// </summary>
    private int moveCount;
    /// <summary>
    /// True while a belt coroutine runs, so a second stable-board callback cannot start another
    /// one.
    /// </summary>
    private bool isPendingToMove;
    
    public List<ConveyorLine> connectedPieces  = new List<ConveyorLine>();

    [System.Serializable]
    public class ConveyorLine
    {
        public List<ConveyorBeltBehavior> behaviors = new List<ConveyorBeltBehavior>();

        /// <summary>
        /// Copies the given list. A null or empty list leaves behaviors as a new empty list.
        /// </summary>
        public ConveyorLine(List<ConveyorBeltBehavior> line)
        {
            if(line != null && line.Count > 0)
            {
                behaviors = new List<ConveyorBeltBehavior>(line);
            }
        }
    }

    void Start()
    {
        AbstractBoardRenderer.OnBoardFinishedSetup += AbstractBoardRenderer_OnBoardFinishedSetup;
        Match3TurnDirector.OnNewMove += Match3TurnDirector_OnNewMove;
        var priority = ElmeNex.Core.Utils.Singleton<Match3Manager>.Instance.stableBoardPriorityAsset.GetPriority(this.GetType().ToString());
        ElmeNex.Core.Utils.Singleton<Match3Manager>.Instance.logic.AddToPriorizedStableBoard(priority, Match3Logic_OnStableBoard);
        Match3Logic.OnWinGameInmediate += WinLose;
        Match3Logic.OnLoseGameInmediate += WinLose;
    }
    void OnDestroy()
    {
        Match3TurnDirector.OnNewMove -= Match3TurnDirector_OnNewMove;
        if(ElmeNex.Core.Utils.Singleton<Match3Manager>.IsInstanceValid)
        {
            ElmeNex.Core.Utils.Singleton<Match3Manager>.Instance.logic.RemoveFromPriorizedStableBoard(Match3Logic_OnStableBoard);
        }
    }
    private void WinLose()
    {
        isFinished = true;
    }
    /// <summary>
    /// Runs once, because it unsubscribes itself first. Cells with no board piece are skipped, and
    /// renderers are set up only after every behaviour in the line exists.
    /// </summary>
    private void AbstractBoardRenderer_OnBoardFinishedSetup(AbstractBoardRenderer sender)
    {
        AbstractBoardRenderer.OnBoardFinishedSetup -= AbstractBoardRenderer_OnBoardFinishedSetup;

        if (conveyorBeltsData != null && conveyorBeltsData.Count > 0)
        {
            BoardData currentBoard = ElmeNex.Core.Utils.Singleton<Match3Manager>.Instance.boardData;

            foreach (var line in conveyorBeltsData)
            {
                List<ConveyorBeltBehavior> piecesInLine = new List<ConveyorBeltBehavior>();

                foreach (var cell in line.cells)
                {
                    AbstractBoardPiece piece = currentBoard[cell.Row, cell.Col];

                    if (piece != null)
                    {
                        var b = piece.gameObject.AddComponent<ConveyorBeltBehavior>();

                        b.InitComponent(cell);

                        piecesInLine.Add(b);
                    }
                }
                foreach (var item in piecesInLine)
                {
                    item.InitRenderer(rendererPrefab);
                }
                connectedPieces.Add(new ConveyorLine(piecesInLine));
            }
        }
    }

    /// <summary>
    /// OnFinish is invoked on every path, either at once or when the coroutine ends.
    /// </summary>
    private void Match3Logic_OnStableBoard(System.Action OnFinish)
    {
        Debug.Log("CONVEYORBELT -> Match3Logic_OnStableBoard!!! ");
        if(isPendingToMove == false && moveCount > 0 && !isFinished)
        {
            AudioEventsBroadcaster.SendAudioEvent("ConveyorBeltStep", MasterSoundManager.EventOption.PLAY);
            isPendingToMove = true;
            // Snapshot of the moves handled by this run, so moves arriving during the animation
            // stay counted. With moveCount 2 and one new move mid-run, 3 - 2 leaves 1 for the next
            // stable board.
            int auxMove = moveCount;
            StartCoroutine(WaitForStableBoardndMove(auxMove, () =>
            {
                isPendingToMove = false;
                moveCount -= auxMove;
                OnFinish?.Invoke();
            }));
        }
        else
        {
            OnFinish?.Invoke();
        }
    }
    private void Match3TurnDirector_OnNewMove(AbstractTile arg1, AbstractTile arg2)
    {
        moveCount++;
    }
    private IEnumerator WaitForStableBoardndMove(int countMove, System.Action OnFinish)
    {
        while(ElmeNex.Core.Utils.Singleton<Match3Manager>.Instance.logic.IsBoardStable == false || ElmeNex.Core.Utils.Singleton<Match3Manager>.Instance.boardShuffleController.IsBoardReshuffling==true)
        {
            yield return null;
        }
        if(isFinished)
        {
            OnFinish?.Invoke();
            yield break;
        }
        // Marks the board unstable so other logic waits while the belts move. TryCheckStableBoard
        // re-evaluates it afterwards.
        ElmeNex.Core.Utils.Singleton<Match3Manager>.Instance.logic.IsBoardStable = false;

        ElmeNex.Core.Utils.Singleton<ObnoNex.Utils.RenneZoUtils>.Instance.LockInput(false);
        for (int i = 0; i < countMove; i++)
        {
            yield return StartCoroutine(MoveTiles());
        }
        ElmeNex.Core.Utils.Singleton<ObnoNex.Utils.RenneZoUtils>.Instance.UnlockInput(false);
        ElmeNex.Core.Utils.Singleton<Match3Manager>.Instance.logic.TryCheckStableBoard();
        OnFinish?.Invoke();
    }
    /// <summary>
    /// Runs one belt step in phases. Every belt starts and launches its move, then the step waits
    /// until each move callback has removed its belt from cache. Finally each line updates
    /// references on all its belts before ending any of them.
    /// </summary>
    private IEnumerator MoveTiles()
    {

        List<ConveyorBeltBehavior> cache = new List<ConveyorBeltBehavior>();

        foreach (var line in connectedPieces)
        {
            if (line != null && line.behaviors != null && line.behaviors.Count > 0)
            {
                cache.AddRange(line.behaviors);
            }
        }

        foreach (var line in connectedPieces)
        {
            foreach (var belt in line.behaviors)
            {
                belt.MoveTileStart();
            }
            foreach (var belt in line.behaviors)
            {
                belt.MoveTileDoMove(() => cache.Remove(belt));
            }
        }

        while(cache.Count > 0)
        {
            yield return null;
        }

        foreach (var line in connectedPieces)
        {
            foreach (var belt in line.behaviors)
            {
                belt.MoveTileUpdateRef();
            }
            foreach (var belt in line.behaviors)
            {
                belt.MoveTileEnd();
            }
        }
    }
}
/// <summary>
/// Serialized layout of one belt line. Each cell gives its own position, the next and previous
/// cells, a direction value and whether it teleports.
/// </summary>
[System.Serializable]
public class ConveyorBeltConfiguration
{
    [System.Serializable]
    public class ConveyorBeltCellConfiguration
    {
        public int Row;
        public int Col;
        [Space(5)]
        public int NextRow;
        public int NextCol;
        [Space(5)]
        public int PrevRow;
        public int PrevCol;
        [Space(5)]
        public int Sense;
        public bool IsTeleport;
    }

    public List<ConveyorBeltCellConfiguration> cells = new List<ConveyorBeltCellConfiguration>();

}
