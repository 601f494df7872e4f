using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Put on a tile or a board piece: reports every tile destroyed on one of the four pieces next to
/// it. Tiles destroyed by an effect listed in excludeByDestroyEffect are not reported.
/// OnNeighborTileDestroy hears every report; OnNeighborTileMatched only tiles that went in a match;
/// OnNeighborTileForcesEventLaunch only tiles taken by an effect.
/// </summary>
public class NeighbourMatchesListener : MonoBehaviour
{
    public event Action<NeighbourMatchesListener, Match3BoardPiece, AbstractTile> OnNeighborTileDestroy;
    public event Action<NeighbourMatchesListener, Match3BoardPiece, AbstractTile> OnNeighborTileMatched;
    public event Action<NeighbourMatchesListener, Match3BoardPiece, AbstractTile> OnNeighborTileForcesEventLaunch;

    /// <summary>
    /// destroyedBy values (effect types) whose destroyed tiles are not reported.
    /// </summary>
    public List<string> excludeByDestroyEffect = new List<string>();

    private AbstractBoardPiece ownPiece;
    private AbstractTile ownTile;

    /// <summary>
    /// The piece this listener watches around: its own piece, or its tile's piece.
    /// </summary>
    public AbstractBoardPiece Piece
    {
        get
        {
            if (ownPiece != null)
            {
                return ownPiece;
            }
            return ownTile != null ? ownTile.BoardPiece : null;
        }
    }

    private void Awake()
    {
        ownPiece = GetComponent<AbstractBoardPiece>();
        ownTile = GetComponent<AbstractTile>();
        Match3TurnDirector.OnAnyTileDestroyed += HandleOnAnyTileDestroyed;
    }

    private void OnDestroy()
    {
        Match3TurnDirector.OnAnyTileDestroyed -= HandleOnAnyTileDestroyed;
    }

    private void HandleOnAnyTileDestroyed(AbstractTile tile)
    {
        if (this == null || !isActiveAndEnabled || tile == null || ReferenceEquals(tile, ownTile))
        {
            return;
        }

        AbstractBoardPiece piece = Piece;
        AbstractBoardPiece tilePiece = tile.BoardPiece;
        if (piece == null || tilePiece == null || !IsNeighbour(piece, tilePiece))
        {
            return;
        }

        if (!string.IsNullOrEmpty(tile.destroyedBy) && excludeByDestroyEffect.Contains(tile.destroyedBy))
        {
            return;
        }

        Match3BoardPiece m3Piece = tilePiece as Match3BoardPiece;

        if (OnNeighborTileDestroy != null)
        {
            OnNeighborTileDestroy(this, m3Piece, tile);
        }

        if (tile.IsMatched)
        {
            if (OnNeighborTileMatched != null)
            {
                OnNeighborTileMatched(this, m3Piece, tile);
            }
        }
        else if (!string.IsNullOrEmpty(tile.destroyedBy))
        {
            if (OnNeighborTileForcesEventLaunch != null)
            {
                OnNeighborTileForcesEventLaunch(this, m3Piece, tile);
            }
        }
    }

    private static bool IsNeighbour(AbstractBoardPiece a, AbstractBoardPiece b)
    {
        if (a == b || a.Board != b.Board)
        {
            return false;
        }

        int rows = Mathf.Abs(a.BoardPosition.row - b.BoardPosition.row);
        int cols = Mathf.Abs(a.BoardPosition.col - b.BoardPosition.col);
        return rows + cols == 1;
    }
}
