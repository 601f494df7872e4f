using ElmeNex.Core.Utils;
using UnityEngine;

/// <summary>
/// Trigger that clears every tile of one colour: the colour of the tile it was swapped with, the
/// colour a blast gave it, or else a random colour of the board.
/// </summary>
public class ColorBombTile : TriggerTile
{
    protected override void Awake()
    {
        base.Awake();
        CanBeMatched = false;
        canHaveColor = false;
    }

    /// <summary>
    /// A colour bomb has no colour of its own.
    /// </summary>
    public override void InitComponent()
    {
        tileColor = 0;
        base.InitComponent();
    }

    protected override int GetDefaultDestroyColor()
    {
        if (theOtherTileSwitched != null && theOtherTileSwitched.canHaveColor && theOtherTileSwitched.tileColor > 0)
        {
            return theOtherTileSwitched.tileColor;
        }

        int maxColors = 0;
        if (BoardPiece != null && BoardPiece.Board != null && BoardPiece.Board.boardRenderer != null)
        {
            maxColors = BoardPiece.Board.boardRenderer.maximumNumBoardColors;
        }
        else if (Singleton<Match3Manager>.IsInstanceValid && Singleton<Match3Manager>.Instance.ActiveBoard != null)
        {
            maxColors = Singleton<Match3Manager>.Instance.ActiveBoard.boardRenderer.maximumNumBoardColors;
        }

        if (maxColors <= 0)
        {
            return tileColor;
        }

        // Int Random.Range leaves out the upper bound: colours 1 to maxColors.
        return Random.Range(1, maxColors + 1);
    }
}
