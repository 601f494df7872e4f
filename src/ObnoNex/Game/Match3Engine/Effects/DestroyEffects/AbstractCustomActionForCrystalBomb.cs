using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Level-specific target choice for crystal bombs: groups of tiles, best group first. Asked before
/// the goal actions (see CrystalBombTile.GetBestTarget).
/// </summary>
public abstract class AbstractCustomActionForCrystalBomb : MonoBehaviour
{
    public abstract List<List<AbstractTile>> GetCustomTargets();
}
