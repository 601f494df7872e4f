/*
 * Board piece with one or two layers, losing one each time a tile on this piece is destroyed.
 * Destruction is handled through a locked destroy turn. At zero layers the renderer clears,
 * OnLayeredBoardPieceCleared fires and the piece stops listening. With two layers, the first
 * destruction redraws one layer and the second clears the piece.
 */
using System;
using ObnoNex.Game.Match3Engine.BoardPieces;
using ObnoNex.Game.Match3Engine.BoardPieces.Renderers;
using UnityEngine;
using ElmeNex.Core.Utils;

namespace ObnoNex.Game.Match3Engine.BoardPieces
{
    public class IlluminableDroidBoardPiece : Match3BoardPiece
    {
        public static event Action<IlluminableDroidBoardPiece> OnLayeredBoardPieceCleared;

        [Space(5)]
        [Range(1, 2)]
        [Header("Properties Illuminable")]
        public int NumLayers;
        public bool hasDroid;
        public override void Start()
        {
            base.Start();
            (pieceRenderer as IlluminableDroidRenderer).SetLayer(NumLayers, hasDroid, true);
            Match3TurnDirector.OnAnyTileDestroyed += HandleOnAnyTileDestroyed;
        }
        public override void OnDestroy()
        {
            base.OnDestroy();
            Match3TurnDirector.OnAnyTileDestroyed -= HandleOnAnyTileDestroyed;
        }
        private void HandleOnAnyTileDestroyed(AbstractTile tile){
            Singleton<Match3Manager>.Instance.match3TurnDirector.LockDestroyTurn(this, Match3TurnDirector.TurnStates.Basic, 0, () => TileDestroyed(tile));
        }
        /// <summary>
        /// Matches by board position. A particle plays for every counted destruction, including the
        /// one that clears the piece.
        /// </summary>
        private void TileDestroyed(AbstractTile tile){
            if(tile.BoardPiece.BoardPosition == BoardPosition){
                NumLayers--;
                if (NumLayers > 0)
                {
                    (pieceRenderer as IlluminableDroidRenderer).SetLayer(NumLayers, hasDroid, false);
                }
                else
                {
                    (pieceRenderer as IlluminableDroidRenderer).DisableAllLayers(false);
                    if(OnLayeredBoardPieceCleared != null){
                        OnLayeredBoardPieceCleared(this);
                    }
                    Match3TurnDirector.OnAnyTileDestroyed -= HandleOnAnyTileDestroyed;
                }
                (pieceRenderer as IlluminableDroidRenderer).LaunchParticle();
            }
        }

    }
}
