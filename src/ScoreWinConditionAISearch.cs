/*
 * Returns a default NormalTileAISearch's candidates directly, with no goal-specific filtering.
 */
using UnityEngine;

public class ScoreWinConditionAISearch : AbstractWinConditionAISearch {

    private NormalTileAISearch normalAI = new NormalTileAISearch();

    public ScoreWinConditionAISearch() : base() {
    }

    protected override AISearchController.AISearchResult GetWinConditionCandidates() {
        return normalAI.GetCandidates();
    }
}
