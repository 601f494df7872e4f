using UnityEngine;

/// <summary>
/// Lets a level rank some tiles of a piece ahead of the normal tiles or ahead of the blockers when a
/// crystal bomb searches the whole board (null: nothing to add for that piece).
/// </summary>
public abstract class AbstractCustomSearchForCrystalBomb : MonoBehaviour
{
    public abstract AbstractTile GetTilesBeforeBlockerTiles(AbstractBoardPiece piece);

    public abstract AbstractTile GetTilesBeforeNormalTiles(AbstractBoardPiece piece);
}
