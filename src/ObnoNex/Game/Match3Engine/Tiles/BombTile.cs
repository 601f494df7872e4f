using ElmeNex.Core.Utils;
using UnityEngine;

/// <summary>
/// Trigger whose effect blasts the tiles around it. Unless told otherwise (combinations turn it
/// off), a bomb that went off leaves a time bomb of its colour on its piece, which goes off in turn
/// once the board settles.
/// </summary>
public class BombTile : TriggerTile
{
    [Header("Bomb")]
    public bool spawnTimeBomb = true;

    protected override void OnDestructionFinished()
    {
        base.OnDestructionFinished();

        if (!spawnTimeBomb || isTriggerCombined || BoardPiece == null || BoardPiece.Board == null || BoardPiece.Board.boardRenderer == null)
        {
            return;
        }

        if (!Singleton<Match3Manager>.IsInstanceValid || !Singleton<Match3Manager>.Instance.logic.isMatch3EngineGameStarted)
        {
            return;
        }

        // Only an emptied piece gets the time bomb.
        if (BoardPiece.Tile != null && BoardPiece.Tile != this)
        {
            return;
        }

        Match3BoardRenderer boardRenderer = BoardPiece.Board.boardRenderer;
        if (boardRenderer.GetTilePrefab(TileType.TimeBomb) == null)
        {
            return;
        }

        AbstractTile timeBomb = boardRenderer.SpawnSpecificTileAt(BoardPiece.BoardPosition, TileType.TimeBomb, tileColor, false);
        if (timeBomb != null)
        {
            timeBomb.isCreatedByPlayer = isCreatedByPlayer;
        }
    }
}
