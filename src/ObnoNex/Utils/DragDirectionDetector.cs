using System;
using UnityEngine;

namespace ObnoNex.Utils
{
    /// <summary>
    /// This component encapsulates the way the directions are detected, when the player
    /// drags a tile.
    /// </summary>
    public class DragDirectionDetector
    {
        /// <summary>
        /// Raised with the neighbouring board piece when a drag on the started tile resolves to a
        /// direction.
        /// </summary>
        public event System.Action<AbstractBoardPiece> OnDirectionDetected;

        private AbstractTile startedTile;

        private bool allowDiagonals;

        /// <summary>
        /// Initialize the object, and configure it to either allow or disallow diagonal directions.
        /// </summary>
        /// <param name="_startedTile">Started tile.</param>
        public void Init(AbstractTile _startedTile, bool _allowDiagonals)
        {
            startedTile = _startedTile;
            allowDiagonals = _allowDiagonals;
            // Subscribes to a static event, so Destroy must be called or this object keeps
            // receiving drags.
            SWTileSwitchInput.OnTileDragged += SWTileSwitchInput_OnTileDragged;
        }

        public void Destroy()
        {
            SWTileSwitchInput.OnTileDragged -= SWTileSwitchInput_OnTileDragged;
        }

        void SWTileSwitchInput_OnTileDragged(AbstractTile tile, Vector2 dragVector)
        {
            // Drags on any tile other than the one passed to Init are ignored.
            if (tile != null && tile.Equals(startedTile) && tile.BoardPiece != null)
            {
                // If the piece is not a Match3BoardPiece this yields null and no direction is
                // reported.
                Match3BoardPiece piece = tile.BoardPiece as Match3BoardPiece;
                AbstractBoardPiece direction = GetBoardPieceByDragVector(piece, dragVector);

                // Drags that match no direction, or point off the board edge, produce no event.
                if (direction != null)
                {
                    if (OnDirectionDetected != null)
                    {
                        OnDirectionDetected(direction);
                    }
                }
            }
        }

        /// <summary>
        /// Gets the neighbour of the board piece by the dragged vector.
        /// </summary>
        /// <returns>The board piece by drag vector.</returns>
        /// <param name="piece">Piece.</param>
        /// <param name="draggedVector">Dragged vector.</param>
        protected AbstractBoardPiece GetBoardPieceByDragVector(Match3BoardPiece piece, Vector2 draggedVector)
        {
            // the threshold value is checked at 45 degrees since we want 3 options, so we have +45 and -45 degrees
            // if the dragged vector creates a 90 degree angle with the other positions of the board and it is
            // left as 45 degrees it creates that threshold
            float threshold = allowDiagonals ? 22.5f : 45f;

            // Count acts as the "no direction" marker.
            Match3BoardPiece.LinkType directionType = Match3BoardPiece.LinkType.Count;

            if (piece != null)
            {
                // Checks run in clockwise order from up, and the first match wins; with a 45
                // degree threshold a drag at exactly 45 degrees lands on the earlier direction, so
                // a drag toward (1,1) becomes Top.
                if (Vector2.Angle(Vector2.up, draggedVector) <= threshold)
                {
                    directionType = Match3BoardPiece.LinkType.Top;
                }
                else if (allowDiagonals && Vector2.Angle(new Vector2(1f, 1f), draggedVector) <= threshold)
                {
                    directionType = Match3BoardPiece.LinkType.TopRight;
                }
                else if (Vector2.Angle(Vector2.right, draggedVector) <= threshold)
                {
                    directionType = Match3BoardPiece.LinkType.Right;
                }
                else if (allowDiagonals && Vector2.Angle(new Vector2(1f, -1f), draggedVector) <= threshold)
                {
                    directionType = Match3BoardPiece.LinkType.BottomRight;
                }
                else if (Vector2.Angle(Vector2.down, draggedVector) <= threshold)
                {
                    directionType = Match3BoardPiece.LinkType.Bottom;
                }
                else if (allowDiagonals && Vector2.Angle(new Vector2(-1f, -1f), draggedVector) <= threshold)
                {
                    directionType = Match3BoardPiece.LinkType.BottomLeft;
                }
                else if (Vector2.Angle(Vector2.left, draggedVector) <= threshold)
                {
                    directionType = Match3BoardPiece.LinkType.Left;
                }
                else if (allowDiagonals && Vector2.Angle(new Vector2(-1f, 1f), draggedVector) <= threshold)
                {
                    directionType = Match3BoardPiece.LinkType.TopLeft;
                }
            }

            // piece is never dereferenced when null, because a null piece leaves the type at
            // Count.
            AbstractBoardPiece result = directionType.Equals(Match3BoardPiece.LinkType.Count) ? null : piece.GetLink(directionType);

            return result;
        }
    }
}
