/*
 * Offers the empty board piece of each matches-listener action that can still receive hits, in
 * shuffled order. Listeners are found once, at Init, so ones created later are not searched.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class CharacterAISearch : AbstractAISearch
{
    List<MatchesListenerAction> characterListeners;

    public override void Init(AISearchController _controller)
    {
        base.Init(_controller);
        this.characterListeners = GameObject.FindObjectsOfType<MatchesListenerAction>().ToList();
    }

    public override AISearchController.AISearchResult GetCandidates()
    {
        var candidates = new List<AbstractBoardPiece>();

        foreach (var action in characterListeners)
        {
            if (action != null && action.CanReceiveHits() && action.EmptyBoardPiece != null && this.IsValidTarget(action.EmptyBoardPiece))
            {
                candidates.Add(action.EmptyBoardPiece);
            }
        }

        if(candidates.Count>0)
        {
            candidates.Shuffle();
        }

        return new AISearchController.AISearchResult(candidates);
    }

    /// <summary>
    /// Looser than the base check: it only requires a tile that is not already chosen, so
    /// destroying, moving or indestructible tiles still qualify.
    /// </summary>
    protected override bool IsValidTarget(AbstractBoardPiece piece)
    {
        if (piece == null || piece.Tile == null || piece.Tile.cantBeTarget)
        {
            return false;
        }
        return true;
    }
}
