/*
 * Base for searches tied to one win condition: Init stores the condition alongside the controller,
 * and GetCandidates forwards to the subclass's GetWinConditionCandidates.
 */
using UnityEngine;

public abstract class AbstractWinConditionAISearch : AbstractAISearch
{
    protected AbstractWinCondition winCondition;
    public virtual void Init(AbstractWinCondition _winCondition, AISearchController _controller)
    {
        base.Init(_controller);
        this.winCondition = _winCondition;
    }

    public override AISearchController.AISearchResult GetCandidates()
    {
        return this.GetWinConditionCandidates();
    }

    protected abstract AISearchController.AISearchResult GetWinConditionCandidates();
}
