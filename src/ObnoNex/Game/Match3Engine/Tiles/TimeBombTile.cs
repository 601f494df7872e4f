using UnityEngine;

/// <summary>
/// What a bomb leaves behind: it is spared by bomb blasts and goes off by itself (with its bomb
/// effect) the next time the board is stable. It never leaves another time bomb.
/// </summary>
public class TimeBombTile : BombTile
{
    protected override void Awake()
    {
        base.Awake();
        spawnTimeBomb = false;
        cantBeTarget = true;
        Match3Logic.OnStableBoard += HandleOnStableBoard;
    }

    protected override void OnDestroy()
    {
        Match3Logic.OnStableBoard -= HandleOnStableBoard;
        base.OnDestroy();
    }

    private void HandleOnStableBoard()
    {
        if (this == null || isDestroying || BoardPiece == null || IsMoving)
        {
            return;
        }

        Match3Logic.OnStableBoard -= HandleOnStableBoard;
        destroyedBy = "TimeBomb";
        ForceTileDestroy(true, true, true, true);
    }
}
