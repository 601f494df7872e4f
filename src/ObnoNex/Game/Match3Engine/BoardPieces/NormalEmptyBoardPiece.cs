/*
 * Match3BoardPiece subtype that adds no members of its own.
 */
using ObnoNex.Game.Match3Engine.BoardPieces.Renderers;
using UnityEngine;

namespace ObnoNex.Game.Match3Engine.BoardPieces
{
    public class NormalEmptyBoardPiece : Match3BoardPiece
    {

    }
}
