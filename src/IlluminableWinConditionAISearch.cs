/*
 * Serves the win condition by returning IlluminableAISearch's candidates: the targetable layered
 * pieces that still have layers, shuffled.
 */
using UnityEngine;

public class IlluminableWinConditionAISearch : AbstractWinConditionAISearch {

    private IlluminableAISearch illuminableAISearch = new IlluminableAISearch();

    public IlluminableWinConditionAISearch() : base() {
    }

    protected override AISearchController.AISearchResult GetWinConditionCandidates() {
        return illuminableAISearch.GetCandidates();
    }
}
