/*
 * Groups same-type blocker tiles on the board into connected islands. It regrows one layer on a
 * blocker in any island that has gone unhit for long enough. Board events drive it: a hit resets
 * the island's counter, and each player move sets a pending flag through a locked move turn. The
 * next stable board then runs one regeneration pass. Destroyed blockers are dropped from their
 * island, and empty islands are removed. One pass before a regrow, a tile is chosen in advance and
 * announced through a static event, so the regrow later lands on that same tile.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using ElmeNex.Core.Utils;

public class BlockersRegeneratorController : AbstractBoardController
{   


    [TileType]
    public int tileTypeToRegen;
    /// <summary>
    /// Passes an island must go unhit before it regrows. The pass tests against regenAfterTurns -
    /// 1, so with 1 a regrow is attempted on the first stable board after every move.
    /// </summary>
    public int regenAfterTurns = 1;
    public bool findIslandsAutomatically;
    public List<BlockerTilesIsland> blockerIslands;
    /// <summary>
    /// Tiles already placed in an island during the scan. It is shared across islands so a tile is
    /// not claimed twice.
    /// </summary>
    private List<BlockerTile> checkedTiles;
    /// <summary>
    /// Set by a move and consumed by the next stable board, so several moves before one stable
    /// board still give a single pass.
    /// </summary>
    private bool needsRegen;

    /// <summary>
    /// Raised when an island's next tile to regrow has been chosen one pass ahead, carrying that
    /// tile.
    /// </summary>
    public static event Action<BlockerTile> OnBlockerIsOneTurnToRegen;
    
    void Awake()
    {
        checkedTiles = new List<BlockerTile>();
        needsRegen = false;

    }
    void OnDestroy()
    {
        Desubscribe();
        StopAllCoroutines();
    }
    void Desubscribe(){
        BlockerTile.OnWasBlockerHit -= HandleOnWasBlockerHit;
        Match3TurnDirector.OnNewMove -= HandleOnNewMove;
        Match3Logic.OnStableBoard -= HandleOnStableBoard;
        Match3Logic.OnEndBoard -= HandleOnEndBoard;
        Match3TurnDirector.OnAnyTileDestroyed -= HandleOnAnyTileDestroyed;


    }

    /// <summary>
    /// Builds the islands from the live board, then subscribes to board events only if some blocker
    /// in them has canRegen. Otherwise it returns without subscribing, and the controller never
    /// acts.
    /// </summary>
    public override void InitComponent () {
        findIslandsAutomatically = true;
        if(findIslandsAutomatically){
            FindQuickSandsAndFillIslands();
        }
        if(!CheckIfRegenWillBeUsed()){
            Debug.Log("Regen of this Blocker Tiles is imposible", Color.white, Debug.Priority.MiddleUp);
            return;
        }
        BlockerTile.OnWasBlockerHit += HandleOnWasBlockerHit;
        Match3TurnDirector.OnNewMove += HandleOnNewMove;
        Match3Logic.OnStableBoard += HandleOnStableBoard;
        Match3Logic.OnEndBoard += HandleOnEndBoard;
        Match3TurnDirector.OnAnyTileDestroyed += HandleOnAnyTileDestroyed;
    }
    /// <summary>
    /// Marks the first island containing the hit tile. wasHitLastTurn makes the next pass skip that
    /// island's counter increment.
    /// </summary>
    private void HandleOnWasBlockerHit(BlockerTile tile){
        foreach (var item in blockerIslands)
        {
            if(item.blockerTiles.Contains(tile)){
                item.turnsSinceLastHit = 0;
                item.wasHitLastTurn = true;
                break;
            }
        }
    }
    private void HandleOnNewMove(AbstractTile arg1, AbstractTile arg2){
        // Defers move handling to the turn director's lock. NewMove releases the same Basic
        // move-turn lock, so the two calls must stay paired.
        Singleton<Match3Manager>.Instance.match3TurnDirector.LockMoveTurn(this, Match3TurnDirector.TurnStates.Basic, 0, () => NewMove(arg1, arg2));
    }
    private void HandleOnStableBoard(){
        if(needsRegen){
            Regeneration();
            needsRegen = false;
        }

    }
    private void HandleOnEndBoard(){
        Desubscribe();
    }
    private void HandleOnAnyTileDestroyed(AbstractTile tile){
        Singleton<Match3Manager>.Instance.match3TurnDirector.LockDestroyTurn(this, Match3TurnDirector.TurnStates.Basic, 0, () => TileDestroyed(tile));
    }
    /// <summary>
    /// Removes the destroyed tile from the first island holding it and deletes the island if it
    /// becomes empty. The immediate return matters because both lists are changed while being
    /// enumerated.
    /// </summary>
    private void TileDestroyed(AbstractTile tile){
        
        foreach (var item in blockerIslands)
        {
            foreach (var blocker in item.blockerTiles)
            {
                if(tile == blocker){
                    item.blockerTiles.Remove(tile as BlockerTile);
                    if(item.blockerTiles.Count == 0){
                        blockerIslands.Remove(item);
                    }
                    return;
                }   
            }
        }
    }

    private void NewMove(AbstractTile arg1, AbstractTile arg2){
        needsRegen = true;
        Singleton<Match3Manager>.Instance.match3TurnDirector.UnlockMoveTurn(this, Match3TurnDirector.TurnStates.Basic);
    }
    /// <summary>
    /// Walks every island once per pass. With regenAfterTurns 3: pass one raises turnsSinceLastHit
    /// to 1. Pass two raises it to 2, and at 2 a tile is preselected and announced. Pass three
    /// finds 2 &gt;= 2 and regrows that preselected tile.
    /// </summary>
    private void Regeneration(){
        List<BlockerTile> islands = new List<BlockerTile>();
        foreach (var item in blockerIslands)
        {
            if(item.turnsSinceLastHit >= regenAfterTurns - 1) {
                islands.Clear();
                // No preselected tile, so a random eligible blocker is chosen now. This happens,
                // for example, when regenAfterTurns is 1 or when the earlier candidate search
                // found nothing.
                if(item.index == -1){
                    foreach (var blocker in item.blockerTiles)
                    {
                        // Eligible blockers still have at least one layer and canRegen. They must
                        // also stay below a layer cap, which is maxRegenLayers plus finishRegenAt
                        // when canStopRegen is set.
                        if(blocker.NumLayers > 0 && blocker.canRegen){
                            if(blocker.canStopRegen){
                                if(blocker.NumLayers < blocker.maxRegenLayers + blocker.finishRegenAt){
                                    islands.Add(blocker);
                                }
                            }
                            else if(blocker.NumLayers < blocker.maxRegenLayers){
                                islands.Add(blocker);
                            }
                            
                        }
                    }
                    if(islands.Count > 0){
                        islands[UnityEngine.Random.Range(0, islands.Count)].RegenTile();
                    }

                }
                else{
                    item.blockerTiles[item.index].RegenTile();
                }
                // Both reset whether or not a tile regrew, so the island starts counting again
                // from zero.
                item.index = -1;
                item.turnsSinceLastHit = 0;
            }
            else{
                // A hit since the last pass costs the island this pass's increment. The flag is
                // cleared, so only one pass is skipped.
                if(item.wasHitLastTurn){
                    item.wasHitLastTurn = false;
                    continue;
                }
                item.turnsSinceLastHit++;
                if(item.turnsSinceLastHit == regenAfterTurns - 1) { 
                    islands.Clear();
                    foreach (var blocker in item.blockerTiles)
                    {
                        if(blocker.NumLayers > 0 && blocker.canRegen){
                            if(blocker.canStopRegen){
                                // Unlike the immediate pick, a canStopRegen blocker here must also
                                // be above finishRegenAt layers to be preselected.
                                if(blocker.NumLayers > blocker.finishRegenAt && blocker.NumLayers < blocker.maxRegenLayers + blocker.finishRegenAt){
                                    islands.Add(blocker);
                                }
                            }
                            else if(blocker.NumLayers < blocker.maxRegenLayers){
                                islands.Add(blocker);
                            }
                        }
                    }
                    if(islands.Count > 0){
                        var selected = islands[UnityEngine.Random.Range(0, islands.Count)];
                        // Finds the chosen tile's position in the island list, which the next pass
                        // regrows.
                        for (int i = 0; i < item.blockerTiles.Count; i++)
                        {
                            if(item.blockerTiles[i] == selected){
                                item.index = i;
                            }
                        }
                        
                        if (OnBlockerIsOneTurnToRegen != null)
                        {
                            OnBlockerIsOneTurnToRegen(item.blockerTiles[item.index]);
                        }
                    }
                    
                }
            }
        }
    }

    /// <summary>
    /// Scans every cell row by row and starts a new island at each unclaimed BlockerTile of
    /// tileTypeToRegen. The existing islands are cleared first, even when the board is unavailable.
    /// </summary>
    private void FindQuickSandsAndFillIslands() 
    {
        BoardData board = null;
        if(Singleton<Match3Manager>.IsInstanceValid)
        {
            board = Singleton<Match3Manager>.Instance.boardData;
        }

        blockerIslands.Clear();
        if(board == null)
        {
            Debug.LogError("Couldn't load BoardData, expect bad logic");
            return;
        }   
        
        for (int i = 0; i < board.numRows; i++)
        {
            for (int j = 0; j < board.numColumns; j++)
            {               
                if(board[i, j] != null && board[i, j].Tile != null && board[i, j].Tile is BlockerTile && board[i, j].Tile.tileType == tileTypeToRegen && !checkedTiles.Contains(board[i, j].Tile as BlockerTile))
                {
                    blockerIslands.Add(new BlockerTilesIsland(FindFullIsland(board[i,j].Tile as BlockerTile)));

                }
            }
        }
        
    }
    private List<BlockerTile> FindFullIsland(BlockerTile originalBlocker){
        List<BlockerTile> island = new List<BlockerTile>();
        checkedTiles.Add(originalBlocker);
        island.Add(originalBlocker);
        RecursiveIslandFiller((originalBlocker.BoardPiece as Match3BoardPiece), ref island);
        return island;
    }
    /// <summary>
    /// Depth-first fill that follows only neighbor slots 0, 2, 4 and 6. A neighbour joins if its
    /// tile has tileTypeToRegen and is not yet in checkedTiles.
    /// </summary>
    private void RecursiveIslandFiller(Match3BoardPiece piece, ref List<BlockerTile> list){
        for (int k = 0; k < 7; k+=2)
        {
            if(piece.neighbors[k] != null && piece.neighbors[k].Tile != null &&
                        !checkedTiles.Contains(piece.neighbors[k].Tile as BlockerTile) && piece.neighbors[k].Tile.tileType == tileTypeToRegen)
            {
                checkedTiles.Add(piece.neighbors[k].Tile as BlockerTile);
                list.Add(piece.neighbors[k].Tile as BlockerTile);
                RecursiveIslandFiller(piece.neighbors[k], ref list);

            }
        }

    }
    /// <summary>
    /// True as soon as any blocker in any island has canRegen, and false when there are no islands.
    /// </summary>
    private bool CheckIfRegenWillBeUsed(){
        bool canRegen = false;
        foreach (var item in blockerIslands)
        {
            foreach (var blocker in item.blockerTiles)
            {
                if(blocker.canRegen){
                    canRegen = true;
                    return canRegen;
                }
            }
        }
        return canRegen;
    }
}
/// <summary>
/// Per-island regeneration state. An index of -1 means no tile is preselected for the next regrow.
/// </summary>
[System.Serializable]
public class BlockerTilesIsland
{
    public List<BlockerTile> blockerTiles;
    [HideInInspector]
    public int turnsSinceLastHit;

    [HideInInspector]
    public bool wasHitLastTurn;

    [HideInInspector]
    public int index = -1;

    public BlockerTilesIsland(List<BlockerTile> _quicksands)
    {
        blockerTiles = _quicksands;
        turnsSinceLastHit = 0;
        
    }
}
