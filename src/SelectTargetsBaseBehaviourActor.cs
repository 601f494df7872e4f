/*
 * Chooses the board pieces a behaviour will target and stores them in baseBehaviour.targetPieces.
 * DoAction starts a coroutine that can wait for a stable board, lowers the target count to what a
 * drop win condition still needs, selects the pieces, can lock them, raises the static
 * OnTargetsSelected event and finishes the action. Selection runs in up to three passes, and each
 * later pass runs only while fewer pieces than wanted are chosen. The first pass draws from pieces
 * that match the seek data, taking possible-match pieces first and normal tiles as an option. The
 * second draws from any piece in the zone filters. The third takes one random board tile for each
 * seek entry.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using ElmeNex.Core.Utils;
using ObnoNex.Game.Match3Engine.Tiles;
using ObnoNex.Utils;


[RequireComponent(typeof(BaseBehaviour))]
public class SelectTargetsBaseBehaviourActor : AbstractBaseBehaviourActor
{   
    [HideInInspector]
    public int ammountOfTargets;
    [HideInInspector]
    public List<SpecificSenderData> seekTargetsData;
    [HideInInspector]
    public bool useAllBoard;
    /// <summary>
    /// A piece is in zone if any filter contains its BoardPosition; with an empty list, no piece is
    /// in zone.
    /// </summary>
    public List<FilterInZone> zoneFilters;
    [HideInInspector]
    public bool priorizeTilesInPossibleMatch;
    [HideInInspector]
    public bool targetNormalTilesWhenNoTarget;
    public bool lockTargets = true;

    /// <summary>
    /// Static, so every instance's selections reach all listeners. It receives the same list that
    /// is stored in baseBehaviour.targetPieces.
    /// </summary>
    public static event Action<List<AbstractBoardPiece>> OnTargetsSelected;

    void OnDestroy()
    {
        base.StopAllCoroutines();
    }

    public override void DoAction()
    {
        base.DoAction();
        StartCoroutine(LogicChain());
    }

    public override void FinishAction()
    {
        base.FinishAction();
    }

    IEnumerator LogicChain()
    {
        if (waitForStableBoardToStart)
        {
            // Polled once per frame until the board logic reports a stable board.
            while (!Singleton<Match3Manager>.Instance.logic.IsBoardStable)
            {
                yield return null;
            }
        }

        // Must run before selection, because GetTargetBoardPieces reads ammountOfTargets as the
        // number of pieces to pick.
        UpdateAmountOfTargets();
        baseBehaviour.targetPieces = GetTargetBoardPieces();

        // Locking happens before the event, so listeners already see the targets' tiles with
        // matching, moving and shuffling turned off.
        if (lockTargets)
        {
            LockTargets();
        }

        if (OnTargetsSelected != null)
        {
            OnTargetsSelected(baseBehaviour.targetPieces);
        }

        FinishAction();
        yield return null;
    }

    void UpdateAmountOfTargets()
    {
        // The count stays unchanged unless the manager exists, its first win condition is an
        // SWDropWinCondition, and that condition has at least one destroyTiles entry.
        if (!Singleton<Match3Manager>.IsInstanceValid || Singleton<Match3Manager>.Instance.WinConditions == null)
            return;

        AbstractWinCondition[] winConditions = Singleton<Match3Manager>.Instance.WinConditions.GetWinConditions();
        if (winConditions == null || winConditions.Length == 0 || winConditions[0] == null || !(winConditions[0] is SWDropWinCondition))
            return;

        Debug.Log("ammountOfTargets checking... ");
        DestroyTilesPair[] destroyTiles = (winConditions[0] as SWDropWinCondition).destroyTiles;
        if (destroyTiles == null || destroyTiles.Length == 0)
            return;

        DestroyTilesPair pair = destroyTiles[0];
        // Example: number 10, current 6 and aliveDropTiles 2 give remaining 2, so an
        // ammountOfTargets of 5 becomes 2. The value is only ever lowered. It can reach zero or
        // below, and then every selection pass adds nothing.
        int remaining = pair.number - pair.current - DropTile.aliveDropTiles;
        if (ammountOfTargets > remaining)
        {
            ammountOfTargets = remaining;
            Debug.Log("ammountOfTargets modified: " + ammountOfTargets + " (" + pair.number + " - " + pair.current + " - " + DropTile.aliveDropTiles + " ) ");
        }
    }

    /// <summary>
    /// Assumes the first win condition is an SWDropWinCondition with at least one destroyTiles
    /// entry. Example: number 10 and current 6 leave 4 needed; 2 targets plus 2 live drop tiles
    /// give 4, which is at least 4, so the result is true.
    /// </summary>
    public bool HasPendingSpawn()
    {
        DestroyTilesPair pair = (Singleton<Match3Manager>.Instance.WinConditions.GetWinConditions()[0] as SWDropWinCondition).destroyTiles[0];
        return ammountOfTargets + DropTile.aliveDropTiles >= pair.number - pair.current;
    }

    /// <summary>
    /// The three working lists come from GenericListPool and are returned to it, while
    /// selectedPieces is a new list because it is returned and kept as targetPieces. Passes draw at
    /// random, so repeated calls on the same board can pick different pieces.
    /// </summary>
    List<AbstractBoardPiece> GetTargetBoardPieces()
    {
        List<AbstractBoardPiece> possiblePieces = GenericListPool<AbstractBoardPiece>.GetList();
        List<AbstractBoardPiece> priorityPieces = GenericListPool<AbstractBoardPiece>.GetList();
        List<AbstractBoardPiece> normalPieces = GenericListPool<AbstractBoardPiece>.GetList();
        List<AbstractBoardPiece> selectedPieces = new List<AbstractBoardPiece>();
        int index = 0;

        if (possiblePieces.Count < ammountOfTargets)
        {
            foreach (AbstractTile tile in Singleton<Match3Manager>.Instance.boardData.GetAllTilesInBoard())
            {
                if (tile == null || tile.BoardPiece == null)
                    continue;
                if (!useAllBoard && !IsPieceInZones(tile.BoardPiece))
                    continue;
                // Tiles already flagged cantBeTarget are skipped, and LockTargets sets that flag,
                // so pieces locked by an earlier selection are not chosen again here.
                if (!tile.isDestructible || tile.cantBeTarget || tile.IsMoving)
                    continue;

                // A tile matching several entries is added only once, for the first entry it
                // matches.
                foreach (SpecificSenderData data in seekTargetsData)
                {
                    if (data.isByColor)
                    {
                        if (tile.tileColor == data.specificColor)
                        {
                            if (!data.ifByColorOnlyNormals || tile.tileType == TileType.Normal)
                            {
                                possiblePieces.Add(tile.BoardPiece);
                                break;
                            }
                        }
                    }
                    else if (tile.tileType == data.tileType)
                    {
                        possiblePieces.Add(tile.BoardPiece);
                        break;
                    }
                }

                // Collected whether or not a seek entry matched, so a piece can be in both
                // possiblePieces and normalPieces. That is why picks below also remove the piece
                // from normalPieces.
                if (tile.tileType == TileType.Normal)
                {
                    normalPieces.Add(tile.BoardPiece);
                }
            }

            if (priorizeTilesInPossibleMatch)
            {
                List<PossibleMatch> possibleMatches = GenericListPool<PossibleMatch>.GetList();
                Singleton<Match3Manager>.Instance.matchesController.FindPossibleMatches(ref possibleMatches, true);
                foreach (PossibleMatch possibleMatch in possibleMatches)
                {
                    // Iterates backwards so RemoveAt does not skip the next element. A piece moves
                    // to priorityPieces at most once, because it leaves possiblePieces when it
                    // moves.
                    for (int i = possiblePieces.Count - 1; i >= 0; i--)
                    {
                        if (possiblePieces[i].Tile != null && possibleMatch.matcheableTiles.Contains(possiblePieces[i].Tile))
                        {
                            priorityPieces.Add(possiblePieces[i]);
                            possiblePieces.RemoveAt(i);
                        }
                    }
                }
                GenericListPool<PossibleMatch>.RecycleList(possibleMatches);
            }

            Debug.Log("---- ammountOfTargets: " + ammountOfTargets + " - possiblePieces: " + possiblePieces.Count, Color.cyan, Debug.Priority.Low);

            // Each round draws one random piece from the first non-empty tier: priority, then seek
            // matches, then normal tiles if allowed. Example: 3 targets with 1 priority and 4
            // possible pieces give 1 priority pick and 2 possible picks. The loop breaks once
            // every allowed tier is empty.
            for (int i = 0; i < ammountOfTargets; i++)
            {
                if (priorityPieces.Count > 0)
                {
                    index = UnityEngine.Random.Range(0, priorityPieces.Count);
                    selectedPieces.Add(priorityPieces[index]);
                    normalPieces.Remove(priorityPieces[index]);
                    priorityPieces.RemoveAt(index);
                }
                else if (possiblePieces.Count > 0)
                {
                    index = UnityEngine.Random.Range(0, possiblePieces.Count);
                    selectedPieces.Add(possiblePieces[index]);
                    normalPieces.Remove(possiblePieces[index]);
                    possiblePieces.RemoveAt(index);
                }
                else if (targetNormalTilesWhenNoTarget && normalPieces.Count > 0)
                {
                    index = UnityEngine.Random.Range(0, normalPieces.Count);
                    selectedPieces.Add(normalPieces[index]);
                    normalPieces.RemoveAt(index);
                }
                else
                {
                    break;
                }
            }

            GenericListPool<AbstractBoardPiece>.RecycleList(possiblePieces);
            GenericListPool<AbstractBoardPiece>.RecycleList(priorityPieces);
            GenericListPool<AbstractBoardPiece>.RecycleList(normalPieces);
        }

        Debug.Log("DEFAULT PIECES COUNT: " + selectedPieces.Count + "/" + ammountOfTargets, Color.cyan, Debug.Priority.Low);
        foreach (AbstractBoardPiece piece in selectedPieces)
        {
            Debug.Log("DEFAULT PIECES: " + piece, Color.cyan, Debug.Priority.Low);
        }

        if (selectedPieces.Count < ammountOfTargets)
        {
            Debug.Log("FALTAN CANIDADTOS; BUSCANDO OTROS!!!!", Color.cyan, Debug.Priority.Low);
            // This pass ignores the destructible, cantBeTarget, moving and seek-data filters and
            // takes any piece in a zone.
            List<AbstractBoardPiece> zoneCandidates = new List<AbstractBoardPiece>();
            foreach (AbstractTile tile in Singleton<Match3Manager>.Instance.boardData.GetAllTilesInBoard())
            {
                if (tile != null && tile.BoardPiece != null && IsPieceInZones(tile.BoardPiece))
                {
                    Debug.Log("FPOSIBLE CANDIDATO: " + tile.BoardPiece, Color.cyan, Debug.Priority.Low);
                    zoneCandidates.Add(tile.BoardPiece);
                }
            }

            if (zoneCandidates.Count > 0)
            {
                bool isDone = false;
                // The loop ends when enough pieces are selected or through the break when
                // candidates run out; duplicates already selected are skipped.
                while (selectedPieces.Count < ammountOfTargets && !isDone)
                {
                    // Each candidate is drawn once because it is removed right away. Pieces
                    // already selected are skipped, and the loop stops when candidates run out.
                    AbstractBoardPiece candidate = zoneCandidates[UnityEngine.Random.Range(0, zoneCandidates.Count)];
                    zoneCandidates.Remove(candidate);
                    if (candidate != null && !selectedPieces.Contains(candidate))
                    {
                        selectedPieces.Add(candidate);
                        Debug.Log("FORCED ADDED TILE - current: " + selectedPieces.Count, Color.cyan, Debug.Priority.Low);
                    }

                    if (zoneCandidates.Count == 0)
                        break;
                }
            }
        }

        Debug.Log(" ");
        Debug.Log("FINAL PIECES COUNT: " + selectedPieces.Count + "/" + ammountOfTargets, Color.cyan, Debug.Priority.Low);
        foreach (AbstractBoardPiece piece in selectedPieces)
        {
            Debug.Log("FINAL PIECES: " + piece, Color.cyan, Debug.Priority.Low);
        }

        if (selectedPieces.Count < ammountOfTargets)
        {
            Debug.Log("FINALISIMA FALTAN CANIDADTOS; BUSCANDO OTROS!!!!", Color.cyan, Debug.Priority.Low);
            // Takes at most one random tile per seek entry, so this pass can add no more than
            // seekTargetsData.Count pieces.
            List<AbstractBoardPiece> typeCandidates = new List<AbstractBoardPiece>();
            foreach (SpecificSenderData data in seekTargetsData)
            {
                AbstractAction.AbstractActionData.TileSpawnInfo spawnInfo = new AbstractAction.AbstractActionData.TileSpawnInfo(data.tileType, data.isByColor, data.specificColor, false, false, true, true);
                List<AbstractTile> tilesOnBoard = Singleton<StarWarsUtils>.Instance.GetTilesOnBoard(spawnInfo, null);
                Debug.Log(string.Empty);
                if (tilesOnBoard != null && tilesOnBoard.Count > 0)
                {
                    AbstractTile tile = tilesOnBoard[UnityEngine.Random.Range(0, tilesOnBoard.Count)];
                    if (tile != null && tile.BoardPiece != null)
                    {
                        typeCandidates.Add(tile.BoardPiece);
                    }
                }
            }

            if (typeCandidates.Count > 0)
            {
                bool isDone = false;
                while (selectedPieces.Count < ammountOfTargets && !isDone)
                {
                    AbstractBoardPiece candidate = typeCandidates[UnityEngine.Random.Range(0, typeCandidates.Count)];
                    typeCandidates.Remove(candidate);
                    if (candidate != null && !selectedPieces.Contains(candidate))
                    {
                        selectedPieces.Add(candidate);
                        Debug.Log("FORCED ADDED TILE - current: " + selectedPieces.Count, Color.cyan, Debug.Priority.Low);
                    }

                    if (typeCandidates.Count == 0)
                        break;
                }
            }

            Debug.Log(" ");
            Debug.Log("FINALISIMA PIECES COUNT: " + selectedPieces.Count + "/" + ammountOfTargets, Color.cyan, Debug.Priority.Low);
            foreach (AbstractBoardPiece piece in selectedPieces)
            {
                Debug.Log("FINALISIMA PIECES: " + piece, Color.cyan, Debug.Priority.Low);
            }
        }

        return selectedPieces;
    }

    void LockTargets()
    {
        // Only tiles that have a gravity component are changed. Other selected pieces stay
        // targeted but are not locked.
        foreach (AbstractBoardPiece piece in baseBehaviour.targetPieces)
        {
            if (piece.Tile != null && piece.Tile.gravity != null)
            {
                // Taken together, the flags keep the tile in place and out of later target picks,
                // matches, user moves and shuffles.
                piece.Tile.gravity.AffectsGravity = false;
                piece.Tile.cantBeTarget = true;
                piece.Tile.IsUserMoveable = false;
                piece.Tile.CanBeMatched = false;
                piece.Tile.canBeShuffled = false;
            }
        }
    }

    /// <summary>
    /// Returns true at the first filter whose range contains the piece's board position.
    /// </summary>
    public bool IsPieceInZones(AbstractBoardPiece piece)
    {
        foreach (FilterInZone zoneFilter in zoneFilters)
        {
            if (zoneFilter.IsPieceInrange(piece.BoardPosition))
                return true;
        }
        return false;
    }

    /// <summary>
    /// Computes the same remaining amount as UpdateAmountOfTargets, without its null checks. It
    /// returns 0 when the first win condition is not a drop condition.
    /// </summary>
    int GetTargetsAmmountLimitedByDropWinCondition()
    {
        if (Singleton<Match3Manager>.Instance.WinConditions.GetWinConditions()[0] is SWDropWinCondition)
        {
            Debug.LogError((Singleton<Match3Manager>.Instance.WinConditions.GetWinConditions()[0] as SWDropWinCondition).destroyTiles[0]);
            DestroyTilesPair pair = (Singleton<Match3Manager>.Instance.WinConditions.GetWinConditions()[0] as SWDropWinCondition).destroyTiles[0];
            return pair.number - pair.current - DropTile.aliveDropTiles;
        }
        return 0;
    }
}  
