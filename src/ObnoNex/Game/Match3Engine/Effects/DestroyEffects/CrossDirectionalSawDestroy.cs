using System.Collections;
using System.Collections.Generic;
using ElmeNex.Core.Utils;
using UnityEngine;

/// <summary>
/// Two saws in a cross from the owner's piece: the first runs along its row, the second (IsSecondSaw)
/// along its column. Each saw takes the tiles of its line one step at a time, outward from the
/// owner, and tells the effect detectors of the pieces it crosses.
/// </summary>
public class CrossDirectionalSawDestroy : DestroyEffect
{
    public float stepTime = 0.05f;
    public float delayBetweenSaws = 0.2f;

    protected const string DESTROY_EFFECT_TYPE = "Saw";

    public bool IsSecondSaw { get; private set; }

    public override void InitAndLaunchEffect(AbstractTile owner, params object[] parameters)
    {
        ownerTile = owner;
        destroyColor = owner != null ? owner.tileColor : 0;
        IsSecondSaw = parameters != null && parameters.Length > 0 && parameters[0] is bool && (bool)parameters[0];

        if (owner == null || owner.BoardPiece == null)
        {
            CancelEffect();
            return;
        }

        transform.position = owner.BoardPiece.transform.position;
        StartCoroutine(Saw());
    }

    private IEnumerator Saw()
    {
        AbstractBoardPiece origin = ownerTile.BoardPiece;
        BoardData boardData = origin.Board != null ? origin.Board.boardData : Singleton<Match3Manager>.Instance.boardData;

        if (!IsSecondSaw)
        {
            yield return StartCoroutine(SawLine(boardData, origin.BoardPosition, 0, 1));
            yield return new WaitForSeconds(delayBetweenSaws);
            IsSecondSaw = true;
        }
        yield return StartCoroutine(SawLine(boardData, origin.BoardPosition, 1, 0));

        if (OnEffectFinished != null)
        {
            OnEffectFinished(this);
        }
        Destroy(gameObject);
    }

    /// <summary>
    /// Both directions of a line at once, one cell further each step.
    /// </summary>
    private IEnumerator SawLine(BoardData boardData, BoardCoord origin, int rowStep, int colStep)
    {
        RequestSFX(IsSecondSaw ? 1 : 0);
        int longest = boardData != null ? Mathf.Max(boardData.numRows, boardData.numColumns) : 0;
        for (int distance = 0; distance < longest; distance++)
        {
            HitCell(boardData, origin.row + rowStep * distance, origin.col + colStep * distance);
            if (distance > 0)
            {
                HitCell(boardData, origin.row - rowStep * distance, origin.col - colStep * distance);
            }
            yield return new WaitForSeconds(stepTime);
        }
    }

    private void HitCell(BoardData boardData, int row, int col)
    {
        if (boardData == null || !boardData.IsValidPos(row, col))
        {
            return;
        }

        AbstractBoardPiece piece = boardData[row, col];
        if (piece == null)
        {
            return;
        }

        DestroyEffectDetector detector = piece.GetComponent<DestroyEffectDetector>();
        if (detector != null)
        {
            detector.RaiseDestroyEffectEnter(this);
        }

        AbstractTile tile = piece.Tile;
        if (tile != null && tile != ownerTile && tile.isDestructible && !tile.isDestroying)
        {
            tile.destroyedBy = DESTROY_EFFECT_TYPE;
            tile.Destroy(true, true, true, true);
        }
    }
}
