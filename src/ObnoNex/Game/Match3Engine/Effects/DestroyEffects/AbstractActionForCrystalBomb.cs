using System;
using System.Collections.Generic;
using ElmeNex.Core.Utils;
using UnityEngine;

/// <summary>
/// Goal-driven target choice for crystal bombs: placed in the level beside a goal, it fills the
/// candidates with groups of tiles, best group first (see CrystalBombTile.GetBestTarget).
/// </summary>
public abstract class AbstractActionForCrystalBomb : MonoBehaviour
{
    /// <summary>
    /// Raised when the bomb's targets are board pieces rather than the tiles on them.
    /// </summary>
    public static event Action<List<AbstractBoardPiece>, AbstractTile> OnTargettingPiecesAndNotTiles;

    public abstract void GetGoalTargets(object condition, AbstractTile ownerTile, ref List<List<AbstractTile>> candidates);

    protected void TriggerOnTargettingPiecesAndNotTiles(List<AbstractBoardPiece> pieces, AbstractTile ownerTile)
    {
        if (OnTargettingPiecesAndNotTiles != null)
        {
            OnTargettingPiecesAndNotTiles(pieces, ownerTile);
        }
    }

    /// <summary>
    /// A piece that can be aimed at: a playable piece whose tile can be destroyed and is free.
    /// </summary>
    protected virtual bool IsValidTarget(AbstractBoardPiece piece)
    {
        if (piece == null || piece.IsEmpty || piece.Tile == null)
        {
            return false;
        }

        Match3BoardPiece m3Piece = piece as Match3BoardPiece;
        if (m3Piece != null && m3Piece.cantBeTarget)
        {
            return false;
        }

        AbstractTile tile = piece.Tile;
        return tile.isDestructible && !tile.isDestroying && !tile.isBroken && !tile.cantBeTarget && !tile.IsMoving;
    }

    /// <summary>
    /// The piece's tile when it is a trigger; crystal bombs are left out when asked.
    /// </summary>
    protected AbstractTile GetTrigger(AbstractBoardPiece piece, bool excludeCrystalBombs)
    {
        if (piece == null || piece.Tile == null || !piece.Tile.isTrigger)
        {
            return null;
        }

        if (excludeCrystalBombs && piece.Tile is CrystalBombTile)
        {
            return null;
        }

        return piece.Tile;
    }

    /// <summary>
    /// The piece's tile when it is a plain matchable tile.
    /// </summary>
    protected AbstractTile GetNormal(AbstractBoardPiece piece)
    {
        if (piece == null || piece.Tile == null)
        {
            return null;
        }

        AbstractTile tile = piece.Tile;
        if (tile.isTrigger || tile.IsBlocker || !tile.CanBeMatched || !tile.canHaveColor)
        {
            return null;
        }

        return tile;
    }

    /// <summary>
    /// Adds two groups over the active board: its triggers, then its normal tiles.
    /// </summary>
    protected void GetGenericTargets(ref List<List<AbstractTile>> candidates)
    {
        if (candidates == null)
        {
            candidates = new List<List<AbstractTile>>();
        }

        List<AbstractTile> triggers = new List<AbstractTile>();
        List<AbstractTile> normals = new List<AbstractTile>();

        if (Singleton<Match3Manager>.IsInstanceValid && Singleton<Match3Manager>.Instance.boardData != null)
        {
            BoardData boardData = Singleton<Match3Manager>.Instance.boardData;
            for (int row = 0; row < boardData.numRows; row++)
            {
                for (int col = 0; col < boardData.numColumns; col++)
                {
                    AbstractBoardPiece piece = boardData[row, col];
                    if (!IsValidTarget(piece))
                    {
                        continue;
                    }

                    AbstractTile tile = GetTrigger(piece, false);
                    if (tile != null)
                    {
                        triggers.Add(tile);
                    }
                    else
                    {
                        tile = GetNormal(piece);
                        if (tile != null)
                        {
                            normals.Add(tile);
                        }
                    }
                }
            }
        }

        candidates.Add(triggers);
        candidates.Add(normals);
    }
}
