using System.Collections.Generic;
using UnityEngine;
using ElmeNex.Core.Utils;
using ObnoNex.Utils;

/// <summary>
/// In battle mode, aims at pieces on the side that should be hit this turn, and falls back to
/// neutral pieces.
/// </summary>
public class BattleModeWinConditionAISearch : AbstractWinConditionAISearch {

    public BattleModeWinConditionAISearch() : base() {
    }

    protected override AISearchController.AISearchResult GetWinConditionCandidates() {

        List<AbstractBoardPiece> candidates = new List<AbstractBoardPiece>();
        List<AbstractBoardPiece> playerTurnCandidates = new List<AbstractBoardPiece>();
        List<AbstractBoardPiece> enemyTurnCandidates = new List<AbstractBoardPiece>();
        List<AbstractBoardPiece> neutralTurnCandidates = new List<AbstractBoardPiece>();
        // Get All BattleTiles
        List<AbstractBoardPiece> pieces = Singleton<StarWarsUtils>.Instance.GetBoardPieces<BattleBoardPiece>();
        if (pieces != null && pieces.Count > 0) {
            foreach (AbstractBoardPiece piece in pieces) {
                BattleBoardPiece battlePiece = (BattleBoardPiece)piece;

                // Lest check if it's Valid as target
                if (IsValidTarget(battlePiece)) {

                    // We have complete lists because we can validate extraInfo and number of
                    // enemy and player to choose options
                    if (battlePiece.ownedBy == BattleBoardPiece.PieceOwnedBy.enemy) {
                        enemyTurnCandidates.Add(piece);

                    } else if (battlePiece.ownedBy == BattleBoardPiece.PieceOwnedBy.player) {
                        playerTurnCandidates.Add(piece);

                    } else if (battlePiece.ownedBy == BattleBoardPiece.PieceOwnedBy.none) {
                        neutralTurnCandidates.Add(piece);
                    }

                }
            }
            // Search on player or enemy pieces depending on battle mode turn
            if (IsEnemyTurn()) {
                // You can't destroy directly enemy target if there are any charger or ExtraInfo Items so we need some of then or neutrals
                candidates.AddRange(playerTurnCandidates.Count > 0 ? playerTurnCandidates : neutralTurnCandidates);

            } else {
                candidates.AddRange(enemyTurnCandidates.Count > 0 ? enemyTurnCandidates : neutralTurnCandidates);

            }
        }

        // Safe on an empty list; shuffling only randomises which valid piece is picked.
        candidates.Shuffle();
        return new AISearchController.AISearchResult(candidates);
    }

    /// <summary>
    /// True only if some board controller is a BattleController in its enemy turn; with no
    /// BattleController this is always false.
    /// </summary>
    private bool IsEnemyTurn() {
        // This kind of AISearch should only works in battle mode but we will find BatterController
        foreach (AbstractBoardController boardController in Singleton<Match3Manager>.Instance.ActiveBoard.abstractBoardControllers) {
            if (boardController is BattleController && (boardController as BattleController).turn == BattleController.TurnStates.enemyTurn) {
                return true;
            }
        }
        return false;
    }
}
