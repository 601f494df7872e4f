using UnityEngine;

/// <summary>
/// Dropper: a tile that cannot be matched nor destroyed by effects; it falls with the board until a
/// despawner at the bottom collects it. aliveDropTiles counts the droppers on the boards.
/// </summary>
public class DropTile : SpecialTile
{
    /// <summary>
    /// Droppers alive now (spawned and not yet collected or destroyed).
    /// </summary>
    public static int aliveDropTiles;

    private bool counted;

    protected override void Awake()
    {
        base.Awake();
        CanBeMatched = false;
        canHaveColor = false;
        isDestructible = false;
    }

    protected override void Start()
    {
        base.Start();
        // Prefab copies that never reach a board are not counted.
        if (!counted && BoardPiece != null)
        {
            counted = true;
            aliveDropTiles++;
        }
    }

    public override void InitAfterAttachedToBoard()
    {
        base.InitAfterAttachedToBoard();
        if (!counted)
        {
            counted = true;
            aliveDropTiles++;
        }
    }

    protected override void OnDestroy()
    {
        if (counted)
        {
            counted = false;
            aliveDropTiles = Mathf.Max(0, aliveDropTiles - 1);
        }
        base.OnDestroy();
    }
}
