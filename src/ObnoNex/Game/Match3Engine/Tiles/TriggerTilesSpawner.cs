using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Turns big matches into special tiles: a line of four gives a line clearer (a row match a column
/// clearer, a column match a row clearer), crossing lines a bomb, a line of five or more a colour
/// bomb. When a match is found its tiles are prepared and, once the match's origin tile has left
/// the board, the special tile of the origin's colour appears on the origin's piece.
/// </summary>
public class TriggerTilesSpawner : MonoBehaviour
{
    public class SpawnAction
    {
        /// <summary>
        /// The origin tile of the match; the special tile takes its piece.
        /// </summary>
        public AbstractTile tile;
        public AbstractBoardPiece piece;
        public int tileType;
        public int tileColor;
        public bool isCreatedByPlayer;
        public List<AbstractTile> match;
    }

    /// <summary>
    /// Raised with every special tile made from a match.
    /// </summary>
    public static event Action<AbstractTile> OnTriggerTileSpawned;

    private readonly List<SpawnAction> pendingActions = new List<SpawnAction>();
    private AbstractTile lastMoveTile;
    private AbstractTile lastMoveOtherTile;
    private int lastMoveFrame = -1;

    protected virtual void OnEnable()
    {
        MatchesFinder.OnMatchFound += HandleOnMatchFound;
        Match3TurnDirector.OnAnyTileDestroyed += HandleOnAnyTileDestroyed;
        Match3TurnDirector.OnNewMove += HandleOnNewMove;
        AbstractTile.OnAnyTileGameObjDestroyed += HandleOnAnyTileGameObjDestroyed;
    }

    protected virtual void OnDisable()
    {
        MatchesFinder.OnMatchFound -= HandleOnMatchFound;
        Match3TurnDirector.OnAnyTileDestroyed -= HandleOnAnyTileDestroyed;
        Match3TurnDirector.OnNewMove -= HandleOnNewMove;
        AbstractTile.OnAnyTileGameObjDestroyed -= HandleOnAnyTileGameObjDestroyed;
        pendingActions.Clear();
    }

    /// <summary>
    /// The special tile a match makes, or TileType.None.
    /// </summary>
    public static int GetTriggerTypeForMatch(List<AbstractTile> match)
    {
        if (match == null || match.Count < 4)
        {
            return TileType.None;
        }

        Dictionary<int, int> perRow = new Dictionary<int, int>();
        Dictionary<int, int> perColumn = new Dictionary<int, int>();
        int longestRow = 0;
        int longestColumn = 0;
        foreach (AbstractTile tile in match)
        {
            if (tile == null || tile.BoardPiece == null)
            {
                continue;
            }

            BoardCoord position = tile.BoardPiece.BoardPosition;
            longestRow = Mathf.Max(longestRow, Count(perRow, position.row));
            longestColumn = Mathf.Max(longestColumn, Count(perColumn, position.col));
        }

        if (longestRow >= 5 || longestColumn >= 5)
        {
            return TileType.ColorBomb;
        }
        if (longestRow >= 3 && longestColumn >= 3)
        {
            return TileType.Bomb;
        }
        if (longestRow == 4)
        {
            return TileType.VerticalDirectional;
        }
        if (longestColumn == 4)
        {
            return TileType.HorizontalDirectional;
        }
        return TileType.None;
    }

    private static int Count(Dictionary<int, int> counts, int key)
    {
        int count;
        counts.TryGetValue(key, out count);
        counts[key] = count + 1;
        return count + 1;
    }

    private void HandleOnNewMove(AbstractTile tile, AbstractTile otherTile)
    {
        lastMoveTile = tile;
        lastMoveOtherTile = otherTile;
        lastMoveFrame = Time.frameCount;
    }

    private void HandleOnMatchFound(List<AbstractTile> match, KindOfMatch kind, AbstractTile origin)
    {
        if (origin == null || origin.BoardPiece == null || origin.BoardPiece.Board == null)
        {
            return;
        }

        int triggerType = GetTriggerTypeForMatch(match);
        Match3BoardRenderer boardRenderer = origin.BoardPiece.Board.boardRenderer;
        if (triggerType == TileType.None || boardRenderer == null || boardRenderer.GetTilePrefab(triggerType) == null)
        {
            return;
        }

        SpawnAction spawnAction = new SpawnAction();
        spawnAction.tile = origin;
        spawnAction.piece = origin.BoardPiece;
        spawnAction.tileType = triggerType;
        spawnAction.tileColor = origin.tileColor;
        spawnAction.isCreatedByPlayer = lastMoveFrame == Time.frameCount && (origin == lastMoveTile || origin == lastMoveOtherTile);
        spawnAction.match = new List<AbstractTile>(match);

        PrepareTilesForTriggerCreation(spawnAction.match);
        SpawnFakeTilesAndAnimate(spawnAction);
        pendingActions.Add(spawnAction);
    }

    private void HandleOnAnyTileDestroyed(AbstractTile tile)
    {
        SpawnAction spawnAction = pendingActions.Find(action => ReferenceEquals(action.tile, tile));
        if (spawnAction == null)
        {
            return;
        }

        pendingActions.Remove(spawnAction);
        if (spawnAction.piece != null && spawnAction.piece.Tile == null)
        {
            SpawnTile(spawnAction);
        }
    }

    private void HandleOnAnyTileGameObjDestroyed(AbstractTile tile)
    {
        pendingActions.RemoveAll(action => ReferenceEquals(action.tile, tile));
    }

    /// <summary>
    /// Runs on the matched tiles before they are destroyed.
    /// </summary>
    protected virtual void PrepareTilesForTriggerCreation(List<AbstractTile> match)
    {
    }

    /// <summary>
    /// Runs before the matched tiles are destroyed, for the graphics that gather them.
    /// </summary>
    protected virtual void SpawnFakeTilesAndAnimate(SpawnAction spawnAction)
    {
    }

    /// <summary>
    /// Puts the special tile on the origin's piece.
    /// </summary>
    protected virtual void SpawnTile(SpawnAction spawnAction)
    {
        if (spawnAction.piece == null || spawnAction.piece.Board == null || spawnAction.piece.Board.boardRenderer == null)
        {
            return;
        }

        AbstractTile trigger = spawnAction.piece.Board.boardRenderer.SpawnSpecificTileAt(spawnAction.piece.BoardPosition, spawnAction.tileType, spawnAction.tileColor, false);
        if (trigger == null)
        {
            return;
        }

        trigger.isCreatedByPlayer = spawnAction.isCreatedByPlayer;
        if (OnTriggerTileSpawned != null)
        {
            OnTriggerTileSpawned(trigger);
        }
    }
}
