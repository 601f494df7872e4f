/*
 * Base class for board searches. Init stores the shared controller, GetCandidates returns the
 * search's current candidates, and IsValidTarget is the common filter that subclasses call before
 * accepting a board piece.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public abstract class AbstractAISearch
{
    protected AISearchController controller;

    public virtual void Init(AISearchController _controller)
    {
        this.controller = _controller;
    }

    public abstract AISearchController.AISearchResult GetCandidates();

    public virtual string GetTypeName()
    {
        return this.GetType().ToString();
    }

    protected virtual bool IsValidTarget(AbstractBoardPiece piece)
    {
        // Rejects a piece that is null, already chosen, or empty. It also rejects one whose tile
        // is already chosen, being destroyed, indestructible or moving, or is among the last
        // matches found.
        if (piece == null || (piece as Match3BoardPiece).cantBeTarget || piece.Tile == null || piece.Tile.cantBeTarget || piece.Tile.isDestroying || !piece.Tile.isDestructible || piece.Tile.IsMoving || Match3Manager.Instance.logic.matchesFinder.lastFoundMatches.Contains(piece.Tile))
        {
            return false;
        }
        return true;
    }

    [System.Serializable]
    public class AISearchData
    {
        /// <summary>
        /// Options read by GetTargetFromResult; a null or empty list skips that filter.
        /// </summary>
        public bool priorizeMatches;
        public List<int> validTileTypes; 
        public List<string> familiesPriorities; 

        public AISearchData(bool _priorizeMatches, List<int> _validTileTypes = null, List<string> _familiesPriorities = null)
        {
            this.priorizeMatches = _priorizeMatches;
            this.validTileTypes = _validTileTypes;
            this.familiesPriorities = _familiesPriorities;
        }
    }
}
