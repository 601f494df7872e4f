using System;

/// <summary>
/// Stand-in tile on a character's empty board piece, so what hits that cell (destroy effects,
/// crystal bombs) reaches the character. A hit never removes it: it records who hit it, raises
/// OnFakeDestroy and stays (untargetable until its owner allows targeting again).
/// </summary>
public class CharacterAuxiliarTile : AbstractTile
{
    public event Action OnFakeDestroy;

    protected override void Awake()
    {
        base.Awake();
        SetAsHelperTile();
    }

    protected override void TileDestroy(bool useEffect, bool usePoints = true, bool useSound = true, bool useBulkFxSound = true)
    {
        isDestroying = false;
        cantBeTarget = true;
        if (OnFakeDestroy != null)
        {
            OnFakeDestroy();
        }
    }
}
