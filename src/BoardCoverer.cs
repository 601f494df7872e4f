using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A cover over board pieces that is aimed at instead of the pieces below it.
/// </summary>
public abstract class BoardCoverer :MonoBehaviour
{
    protected List<AbstractBoardPiece> coveredPieces;

    public virtual void Awake()
    {
        // The list is created in Awake, so AddToCoverer must not be called before then.
        coveredPieces= new List<AbstractBoardPiece>();
    }

    public abstract void HitCover(bool forceDestruction=false);
	// Add represents list of pieces which have own by coverer
    protected void AddToCoverer(AbstractBoardPiece piece)
    {
        // Sets the back link coveredBy, which the searches use to send targets to this coverer.
        if (piece != null)
        {
            coveredPieces.Add(piece);
            piece.coveredBy = this;
        }
    }
    // Remove some piece from covererd list
    protected void RemoveFromCoverer(AbstractBoardPiece piece)
    {
        // Only clears coveredBy on pieces this coverer owns, so it never unlinks another coverer's
        // piece.
        if (piece != null && coveredPieces.Contains(piece))
        {
            piece.coveredBy = null;
            coveredPieces.Remove(piece);
        }
    }
    // This function is used to know if covered tiles By piece
    public List<AbstractBoardPiece> GetCoveredPieces()
    {
        // Returns the live list itself, so callers see later changes and their own edits change
        // it.
        return coveredPieces;
    }
    // Get Pieces covered to destroy
    public abstract AISearchController.AISearchTarget GetAISearchTarget();
}
