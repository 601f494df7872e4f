using System.Collections.Generic;

/// <summary>
/// Helper tile standing for a panel (cage panel or irregular cage) on its helper board piece, so
/// effects and crystal bombs can aim at the panel; destroying it hits the panel. It does not fall,
/// move or match. allAuxiliarTiles lists the live ones.
/// </summary>
public class AuxiliarTile : AbstractTile
{
    public static List<AuxiliarTile> allAuxiliarTiles = new List<AuxiliarTile>();

    [UnityEngine.HideInInspector]
    public CagePanel panel;
    [UnityEngine.HideInInspector]
    public IrregularCagePanel irregularPanel;

    protected override void Awake()
    {
        base.Awake();
        SetAsHelperTile();
        allAuxiliarTiles.Add(this);
    }

    protected override void OnDestroy()
    {
        allAuxiliarTiles.Remove(this);
        base.OnDestroy();
    }
}
