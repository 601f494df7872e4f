/*
 * Board piece that keeps its tile hidden and inert until AwakeBoardPiece is called. On init, and
 * whenever this piece gets a new tile, the tile's properties are cached. The tile is then made
 * unmatchable, indestructible, unmovable, untargetable, unshufflable and hidden. Awakening shows
 * the tile, restores the cached properties and lets tiles fall. It also unblocks the piece unless
 * it holds a blocker.
 */
using UnityEngine;

public class ExpandableBoardPiece : Match3BoardPiece
{
    [HideInInspector]
    public bool isAwaken;

    private CachedTileProperties cachedTileData;
    public override void InitComponent(AbstractBoardRenderer _boardRenderer)
    {
        isAwaken = false;
        if(!AllowTileFalling){
            IsBlocked = true;
        }
        if(Tile != null){
            if(!Tile.gameObject.activeSelf){
                Tile.gameObject.SetActive(true);
            }
            
            LockTileUnder();
        }
        AbstractBoardPiece.OnTileChanged += HandleOnTileChanged;
        base.InitComponent(_boardRenderer);
    }
    public override void OnDestroy()
    {
        base.OnDestroy();
        AbstractBoardPiece.OnTileChanged -= HandleOnTileChanged;
    }
    /// <summary>
    /// Reacts only when this piece's own current tile has changed.
    /// </summary>
    private void HandleOnTileChanged(AbstractBoardPiece sender, AbstractTile _tile, AbstractTile oldTile){
        if(sender == this && _tile == Tile){
            LockTileUnder();
        }
    }
    public void AwakeBoardPiece()
    {
        if (Tile != null)
        {
            Tile.tileModelTransform.gameObject.SetActive(true);
            if(Tile is MetalGemBlockerTile){
                Tile.tileGraphicController.GetRendererComponent().gameObject.SetActive(true);
            }
            if(!(tile is BlockerTile)){
                IsBlocked = false;
            }
            
        }
        else
        {
            IsBlocked = false;
        }
        // Stops locking new tiles, so tiles arriving after awakening behave normally.
        AbstractBoardPiece.OnTileChanged -= HandleOnTileChanged;
        AllowTileFalling = true;
        pieceRenderer.gameObject.SetActive(false);
        UnlockTileUnder();
        isAwaken = true;
    }
    private void LockTileUnder(){
        // A tile already in allCachedTiles is skipped, so it is cached and locked only once. Only
        // the most recently cached tile is restored on awakening.
        if(Tile != null && !CachedTileProperties.allCachedTiles.Contains(Tile)){
            cachedTileData = new CachedTileProperties(Tile);
            Tile.CanBeMatched = false;
            Tile.isDestructible = false;
            Tile.IsUserMoveable = false;
            Tile.cantBeTarget = true;
            Tile.canBeShuffled = false;
            if(tile.gravity != null){
                Tile.gravity.AffectsGravity = false;
            }
            if(Tile is BlockerTile){
                (Tile as BlockerTile).hasColateralHits = false;
            }
            //Hide Tile
            Tile.tileModelTransform.gameObject.SetActive(false);
        }
    }
    private void UnlockTileUnder(){
        if(cachedTileData != null){
            cachedTileData.ResetTile();
        }   
    }
}
