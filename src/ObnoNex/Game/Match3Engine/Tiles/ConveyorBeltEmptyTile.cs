/// <summary>
/// Placeholder riding an empty cell of a conveyor belt: it keeps the cell's slot on the belt and
/// takes no part in the game (no colour, no match, no fall, no destruction).
/// </summary>
public class ConveyorBeltEmptyTile : AbstractTile
{
    protected override void Awake()
    {
        base.Awake();
        CanBeMatched = false;
        IsUserMoveable = false;
        canHaveColor = false;
        canBeShuffled = false;
        isDestructible = false;
        cantBeTarget = true;
        tileColor = 0;
        if (gravity != null)
        {
            gravity.AffectsGravity = false;
        }
    }
}
