/*
 * Base renderer for match-3 board cells that caches the pieces in the eight cells around its own
 * piece so subclasses can read them. Neighbours are looked up in Match3Manager's board data by
 * adding a row and column offset per direction. The cache is refilled on every UpdateRenderer
 * call. That call runs when the board is shown, when border recalculation is broadcast, and once
 * from a coroutine after the piece gets a position. Listeners on OnBoardPieceRendererUpdated are
 * notified after each refill.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using ElmeNex.Core.Utils;

public class BoardPieceRenderer : PieceRenderer 
{
    /// <summary>
    /// COUNT is not a direction: it sizes nearPieces and bounds the refill loop, and GetSenseDir
    /// gives it a zero offset.
    /// </summary>
    public enum LinkSense
    {
        LEFT,
        TOP,
        RIGHT,
        BOTTOM,
        TOP_LEFT,
        TOP_RIGHT,
        BOTTOM_RIGHT,
        BOTTOM_LEFT,
        COUNT
    }

    protected Match3BoardPiece boardPiece;
    protected Color rendererColor;

    public Match3BoardPiece BoardPiece { get { return boardPiece; } }
    protected Match3BoardPiece[] nearPieces = new Match3BoardPiece[(int)LinkSense.COUNT];
    public Match3BoardPiece[] NearPieces { get { return nearPieces; } }

    /// <summary>
    /// Set by HandleOnShowBoard; UpdateRendererWhenReady waits for it.
    /// </summary>
    private bool boardIsShowing;

    public System.Action OnBoardPieceRendererUpdated;

    #region Monobehaviour
    public override void InitComponent()
    {
        boardPiece = GetComponentInParent<Match3BoardPiece>();
        StartCoroutine(UpdateRendererWhenReady());
        // StartCoroutine has already run the coroutine up to its first yield by this point, so
        // this reset only affects later loop checks, and drawing then waits for the next
        // OnShowBoard.
        boardIsShowing = false;
    }
    private void OnEnable()
    {
        Match3BoardRenderer.OnBordersNeedRecalculation += Match3BoardRenderer_OnBordersNeedRecalculation;
        Match3Logic.OnShowBoard += HandleOnShowBoard;
    }
    private void OnDisable()
    {
        Match3BoardRenderer.OnBordersNeedRecalculation -= Match3BoardRenderer_OnBordersNeedRecalculation;
        Match3Logic.OnShowBoard -= HandleOnShowBoard;
    }
    private void Match3BoardRenderer_OnBordersNeedRecalculation()
    {
        UpdateRenderer();
    }
    private void HandleOnShowBoard(float arg1, float arg2)
    {
        boardIsShowing = true;
        UpdateRenderer();
    }
    #endregion
    #region Renderer initialization
    /// <summary>
    /// Polls once per frame until the piece's position is something other than (-1, -1) and the
    /// board has been shown, then refreshes once. It assumes that boardPiece was found.
    /// </summary>
    private IEnumerator UpdateRendererWhenReady()
    {
        //El vacío no debe hacer UpdateRenderer
        while ((boardPiece.BoardPosition.col == -1 && boardPiece.BoardPosition.row == -1) || !boardIsShowing)
        {
            yield return null;
        }
        UpdateRenderer();
    }
    public virtual void SetColor(Color _rendererColor)
    {
        rendererColor = _rendererColor;
    }
    protected virtual void UpdateRenderer()
    {
        // Indices follow the LinkSense values, so nearPieces[(int)sense] holds the neighbour in
        // that direction; cells outside the board store null.
        for (int i = 0; i < (int)BoardPieceRenderer.LinkSense.COUNT; i++)
        {
            LinkSense sense = (LinkSense)Enum.ToObject(typeof(LinkSense), i);
            nearPieces[i] = FindNearPiece(sense);
        }
        
        if (OnBoardPieceRendererUpdated != null) OnBoardPieceRendererUpdated();
    }
    /// <summary>
    /// Returns the cached entry rather than doing a fresh lookup, so the result is only as current
    /// as the last UpdateRenderer call.
    /// </summary>
    protected virtual AbstractBoardPiece GetNearPiece(BoardPieceRenderer.LinkSense link)
    {
        return nearPieces[(int)link];
    }
    #endregion
    #region Links help methods
    protected Match3BoardPiece FindNearPiece(BoardPieceRenderer.LinkSense sense)
    {
        Match3BoardPiece result = null;
        if (boardPiece != null)
        {
            BoardCoord bc = boardPiece.BoardPosition;
            // x holds the row and y the column, and rows grow downward because TOP subtracts one
            // row. Example: a piece at row 0, column 3 looking TOP gives (-1, 3), which fails the
            // bounds check and yields null.
            Vector2 dest = new Vector2(bc.row, bc.col) + BoardPieceRenderer.GetSenseDir(sense);
            BoardData bData = Match3Manager.Instance.boardData;

            if (dest.x >= 0 && dest.x < bData.numRows && dest.y >= 0 && dest.y < bData.numColumns)
            {
                // The cast yields null when the cell holds something other than a
                // Match3BoardPiece.
                result = bData[Mathf.FloorToInt(dest.x), Mathf.FloorToInt(dest.y)] as Match3BoardPiece;
            }
        }
        return result;
    }
    public static Vector2 GetSenseDir(BoardPieceRenderer.LinkSense sense)
    {
        // Offsets are (row delta, column delta); any value without a branch, such as COUNT, keeps
        // the zero offset.
        Vector2 sense2 = Vector3.zero;

        if (sense == BoardPieceRenderer.LinkSense.LEFT)
        {
            sense2 = new Vector2(0, -1);
        }
        else if (sense == BoardPieceRenderer.LinkSense.TOP_LEFT)
        {
            sense2 = new Vector2(-1, -1);
        }
        else if (sense == BoardPieceRenderer.LinkSense.TOP)
        {
            sense2 = new Vector2(-1, 0);
        }
        else if (sense == BoardPieceRenderer.LinkSense.TOP_RIGHT)
        {
            sense2 = new Vector2(-1, 1);
        }
        else if (sense == BoardPieceRenderer.LinkSense.RIGHT)
        {
            sense2 = new Vector2(0, 1);
        }
        else if (sense == BoardPieceRenderer.LinkSense.BOTTOM_RIGHT)
        {
            sense2 = new Vector2(1, 1);
        }
        else if (sense == BoardPieceRenderer.LinkSense.BOTTOM)
        {
            sense2 = new Vector2(1, 0);
        }
        else if (sense == BoardPieceRenderer.LinkSense.BOTTOM_LEFT)
        {
            sense2 = new Vector2(1, -1);
        }
        return sense2;
    }
    #endregion

}
