/*
 * Answers the win condition's candidate request by forwarding it unchanged to a DropTileAISearch
 * created along with this object.
 */
using UnityEngine;

public class DropperWinConidtionAISearch : AbstractWinConditionAISearch {

    private DropTileAISearch dropperAI = new DropTileAISearch();

    public DropperWinConidtionAISearch() : base() {
    }

    protected override AISearchController.AISearchResult GetWinConditionCandidates() {
        return dropperAI.GetCandidates();
    }
}
