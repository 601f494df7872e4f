/*
 * Lays a tutorial overlay over the active match-3 board. It creates one layer object for each
 * occupied cell plus a background, locks (darkens) or unlocks those layers per cell, and moves
 * each tile's render and sorting layers up for highlighted cells or back down for darkened ones.
 * The public entry points start coroutines that wait on a shared busy flag, so lock and unlock
 * passes never overlap. LockAll must run first, because it records the board and builds the
 * layers. Later calls reuse them until the board changes or generation is forced. Every graphics
 * change and movement lock is recorded, so unlocking undoes only what this controller applied.
 */
using UnityEngine;

using System;
using System.Collections;
using System.Collections.Generic;

using ElmeNex.Core.Utils;

/// <summary>
/// Row and column key for one board cell. Equality compares only the two coordinates, so separate
/// instances naming the same cell are equal.
/// </summary>
[Serializable]
public class TutorialTileLayerInfo
{
    public int row;
    public int col;

    public TutorialTileLayerInfo(int row, int col)
    {
        this.row = row;
        this.col = col;
    }

    public override bool Equals(object obj)
    {
        TutorialTileLayerInfo compare = obj as TutorialTileLayerInfo;
        if (compare == null) return false;
        return compare.row == row && compare.col == col;
    }

    /// <summary>
    /// Combines the coordinates with the primes 23 and 31, so equal cells always hash equally. For
    /// row 2, col 3: 23*31+2 = 715, then 715*31+3 = 22168.
    /// </summary>
    public override int GetHashCode()
    {
        int hash = 23;
        hash = hash * 31 + row;
        hash = hash * 31 + col;
        return hash;
    }
}

public class TutorialBoardTilesLayerController : MonoBehaviour
{
    private const string TILE_LAYERS_CONTENT_NAME = "TutorialTileLayer";

    private const string SORTING_LAYER_TILES = "Tiles";
    private const string SORTING_LAYER_TILEFRONT = "TileFront";

    private const string LAYER_BOARDTILE = "BoardTile";
    private const string LAYER_TUTORIALS = "Tutorials";

    public GameObject tileLayerPrefab;
    public GameObject backgroundPrefab;

    /// <summary>
    /// Every generated layer, in creation order. Only its count is read here, to decide whether
    /// LockAll can reuse the existing layers.
    /// </summary>
    private List<TutorialTileLayer> tileLayerControllers = new List<TutorialTileLayer>();
    /// <summary>
    /// The same layers indexed by [row, col], sized to the board at generation time. Cells that got
    /// no layer stay null.
    /// </summary>
    private TutorialTileLayer[,] tileLayersMatrix;
    /// <summary>
    /// Board and board data captured when the layers were last generated. Every per-cell lookup
    /// goes through activeBoardData, so lookups describe that board until LockAll regenerates.
    /// </summary>
    private Board activeBoard;
    private BoardData activeBoardData;

    /// <summary>
    /// Added to the camera's z to place each tile layer. With the camera at z -10 and the default
    /// of 10, layers sit at z 0.
    /// </summary>
    public float distanceFromCamera = 10;

    private GameObject tutorialTileLayersContent;
    private GameObject backgroundContent;

    private TutorialEmptyLayer backgroundLayer;

    /// <summary>
    /// Busy flag shared by every *Logic coroutine. Each one polls once per frame until the flag is
    /// false, sets it for its run, and must clear it on every exit path, or every later request
    /// would wait forever.
    /// </summary>
    private bool lockProcessing = false;

    /// <summary>
    /// True while LockAllBoardTilesMovement is still waiting for the board to settle. LockAllLogic
    /// keeps the busy flag until this drops.
    /// </summary>
    private bool lockingMovement = false;
    /// <summary>
    /// Tiles this controller itself made unmoveable. Unlocking restores only these, leaving tiles
    /// that were unmoveable for other reasons untouched.
    /// </summary>
    private List<AbstractTile> lockedMoveableBoardTiles = new List<AbstractTile>();
    #region BoardTile Modifications
    /// <summary>
    /// Movers recorded for each tile whose layers or sorting were changed, kept so a reset can find
    /// them by tile and undo the change.
    /// </summary>
    private List<TileGraphicsLayerMover> layerMovers = new List<TileGraphicsLayerMover>();
    private List<TileGraphicsSortingMover> graphicsMovers = new List<TileGraphicsSortingMover>();
    #endregion

    private void Awake()
    {
    }

    private void OnDestroy()
    {
        // Stops any queued lock or unlock coroutine, so none touches the board after this object
        // is gone.
        this.StopAllCoroutines();
    }

    /// <summary>
    /// Coroutines cannot start on an inactive object, so calls made while inactive are dropped
    /// rather than queued.
    /// </summary>
    public void LockAll(bool applyDarkness, bool forceGeneration = false, bool lockBoardMovement = true)
    {
        if (!gameObject.activeInHierarchy) return;
        StartCoroutine(LockAllLogic(applyDarkness, forceGeneration, lockBoardMovement));
    }

    public void UnlockAll()
    {
        if (!gameObject.activeInHierarchy) return;
        StartCoroutine(UnlockAllLogic());
    }

    public void UnlockTiles(List<TutorialTileLayerInfo> unlockTiles, List<TutorialTileLayerInfo> highlightTiles = null)
    {
        if (!gameObject.activeInHierarchy) return;
        StartCoroutine(UnlockTilesLogic(unlockTiles, highlightTiles));
    }

    public void UnlockAllTiles()
    {
        if (!gameObject.activeInHierarchy) return;
        StartCoroutine(UnlockAllTilesLogic());
    }

    public void UnlockBackground(bool affectPowerUps)
    {
        if (backgroundLayer != null)
        {
            backgroundLayer.Unlock(affectPowerUps);
        }
    }

    public void LockBackground(bool affectPowerUps)
    {
        if (backgroundLayer != null)
        {
            backgroundLayer.Lock(affectPowerUps);
        }
    }

    /// <summary>
    /// Applies immediately, outside the busy-flag queue. It always darkens the background and
    /// disables power-ups, even for a null list.
    /// </summary>
    public void HighlightTiles(List<TutorialTileLayerInfo> tiles)
    {
        if (tiles != null)
        {
            for (int i = 0; i < tiles.Count; i++)
            {
                TutorialTileLayerInfo info = tiles[i];
                if (info == null) continue;
                int row = info.row;
                int col = info.col;
                HighlightBoardTile(row, col);
            }
        }
        LockBackground(true);
    }

    /// <summary>
    /// Like HighlightTiles, this runs immediately and always ends by locking the background with
    /// power-ups disabled.
    /// </summary>
    public void DarkenTiles(List<TutorialTileLayerInfo> tiles)
    {
        if (tiles != null)
        {
            for (int i = 0; i < tiles.Count; i++)
            {
                TutorialTileLayerInfo info = tiles[i];
                if (info == null) continue;
                int row = info.row;
                int col = info.col;
                DarkenBoardTile(row, col);
            }
        }
        LockBackground(true);
    }

    #region Private Methods

    private IEnumerator LockAllLogic(bool applyDarkness, bool forceGeneration = false, bool lockBoardMovement = true)
    {
        while (lockProcessing)
        {
            yield return null;
        }

        lockProcessing = true;

        // Reuses the existing layers only when generation is not forced, the manager's board is
        // the one captured earlier, and layers were actually built.
        if (!forceGeneration && activeBoard != null && activeBoard == Singleton<Match3Manager>.Instance.ActiveBoard && tileLayerControllers.Count > 0)
        {
            LockCurrentLayer(applyDarkness);
        }
        else
        {
            // Otherwise it refreshes the board references from the manager before rebuilding,
            // because GenerateLayer and all later lookups depend on them.
            activeBoard = Singleton<Match3Manager>.Instance.ActiveBoard;
            activeBoardData = Singleton<Match3Manager>.Instance.boardData;

            GenerateLayer(applyDarkness);
        }

        if (lockBoardMovement)
        {
            // StartCoroutine runs LockAllBoardTilesMovement up to its first yield at once, so
            // lockingMovement is already true when the loop below first checks it.
            StartCoroutine(LockAllBoardTilesMovement());
            while (lockingMovement)
            {
                yield return null;
            }
        }

        lockProcessing = false;
    }

    private IEnumerator UnlockAllLogic()
    {
        while (lockProcessing)
        {
            yield return null;
        }

        lockProcessing = true;

        // This starts another queued coroutine. Since this one still holds the flag, that
        // coroutine yields, and the per-tile unlock and full layer reset happen on a later frame,
        // after the background and movement unlocks below.
        UnlockAllTiles();
        UnlockBackground(true);

        UnLockAllBoardTilesMovement();

        lockProcessing = false;
    }

    private IEnumerator UnlockTilesLogic(List<TutorialTileLayerInfo> unlockTiles, List<TutorialTileLayerInfo> highlightTiles = null)
    {
        while (lockProcessing)
        {
            yield return null;
        }

        lockProcessing = true;

        // A null list releases the flag and changes nothing; not even the relock below runs.
        if (unlockTiles == null)
        {
            lockProcessing = false;
            yield break;
        }

        // Relocks and darkens every cell first, so only the listed cells end up open. Highlights
        // are applied after the unlocks, so a cell in both lists ends up raised.
        LockCurrentLayer(true);

        TutorialTileLayerInfo tileInfo;
        int row;
        int col;

        for (int i = 0; i < unlockTiles.Count; i++)
        {
            tileInfo = unlockTiles[i];
            if (tileInfo == null) continue;
            row = tileInfo.row;
            col = tileInfo.col;
            UnlockTile(row, col);
        }

        if (highlightTiles != null)
        {
            for (int i = 0; i < highlightTiles.Count; i++)
            {
                tileInfo = highlightTiles[i];
                if (tileInfo == null) continue;
                row = tileInfo.row;
                col = tileInfo.col;
                HighlightBoardTile(row, col);
            }
        }

        lockProcessing = false;
    }

    private IEnumerator UnlockAllTilesLogic()
    {
        while (lockProcessing)
        {
            yield return null;
        }

        lockProcessing = true;

        // Nothing has been generated yet (LockAll never ran), so there is nothing to unlock.
        if (activeBoardData == null || tileLayersMatrix == null)
        {
            lockProcessing = false;
            yield break;
        }

        for (int i = 0; i < activeBoardData.numRows; i++)
        {
            for (int j = 0; j < activeBoardData.numColumns; j++)
            {
                if (activeBoardData[i, j] == null) continue;
                UnlockTile(i, j);
            }
        }
        // Resets and drops any movers the per-cell pass left behind, for example extra ones
        // recorded when a tile was changed more than once.
        ResetAllLayers();
        ResetAllSortingLayers();

        lockProcessing = false;
    }

    private void GenerateLayer(bool applyDarkness)
    {
        // Destroys the old layer container and background before allocating a matrix sized to the
        // current board.
        DestroyAll();

        BoardData boardRoot = Singleton<Match3Manager>.Instance.boardData;
        // The matrix is sized from the manager's current board data, the same object LockAllLogic
        // just stored in activeBoardData.
        tileLayersMatrix = new TutorialTileLayer[boardRoot.numRows, boardRoot.numColumns];

        Camera camera = Singleton<Match3Manager>.Instance.gameCamera;

        tutorialTileLayersContent = new GameObject(TILE_LAYERS_CONTENT_NAME);
        tutorialTileLayersContent.transform.SetParent(activeBoard.transform);


        for (int i = 0; i < boardRoot.numRows; i++)
        {
            for (int j = 0; j < boardRoot.numColumns; j++)
            {
                // Cells that are null or hold no tile get no layer, so their matrix entry stays
                // null and GetTileLayer returns null for them.
                if (boardRoot[i, j] == null) continue;
                if (boardRoot[i, j].Tile != null)
                {
                    GenerateTileLayer(boardRoot[i, j].Tile, camera, tutorialTileLayersContent, i, j);
                }
            }
        }

        // Passes the board's parent; GenerateBackground attaches to that object's parent, so the
        // background ends up under the board's grandparent.
        GenerateBackground(activeBoard, camera, activeBoard.transform.parent.gameObject);
        
        if (applyDarkness)
        {
            LockBackground(true);
        }
        else
        {
            UnlockBackground(false);
        }
    }

    private void DestroyAll()
    {
        tileLayerControllers.Clear();
        tileLayersMatrix = null;
        // All tile layers live under this container, so destroying it removes them all at once.
        // Destroying immediately keeps old and new layers from coexisting in the same frame.
        DestroyImmediate(tutorialTileLayersContent);
        if (backgroundLayer != null) DestroyImmediate(backgroundLayer.gameObject);
        backgroundLayer = null;
    }

    private void GenerateTileLayer(AbstractTile boardTile, Camera camera, GameObject parent, int row, int col)
    {
        // A missing prefab or component skips the cell without error, leaving its matrix entry
        // null.
        if (tileLayerPrefab == null) return;
        TutorialTileLayer prefabTileLayer = tileLayerPrefab.GetComponent<TutorialTileLayer>();
        if (prefabTileLayer == null) return;

        Vector3 cameraPos = camera.transform.position;
        Vector3 boardTilePos = boardTile.transform.position;

        GameObject instantiatedLayer = Instantiate(tileLayerPrefab);
        instantiatedLayer.transform.SetParent(parent.transform);

        float x = boardTilePos.x;
        float y = boardTilePos.y;
        float z = cameraPos.z + distanceFromCamera;

        instantiatedLayer.transform.position = new Vector3(x, y, z);

        prefabTileLayer = instantiatedLayer.GetComponent<TutorialTileLayer>();
        tileLayerControllers.Add(prefabTileLayer);
        tileLayersMatrix[row, col] = prefabTileLayer;
    }

    /// <summary>
    /// Relocks every occupied cell on the already-built layers without rebuilding them.
    /// </summary>
    private void LockCurrentLayer(bool applyDarkness)
    {
        if (activeBoardData == null || tileLayersMatrix == null) return;

        for (int i = 0; i < activeBoardData.numRows; i++)
        {
            for (int j = 0; j < activeBoardData.numColumns; j++)
            {
                if (activeBoardData[i, j] == null) continue;
                LockTile(i, j);
            }
        }

        if (applyDarkness)
        {
            LockBackground(true);
        }
        else
        {
            UnlockBackground(false);
        }
    }

    /// <summary>
    /// Unlocks the overlay cell, undoes the recorded graphics change, then gives back movement only
    /// if this controller took it.
    /// </summary>
    private void UnlockTile(int row, int col)
    {
        UnlockTileLayer(row, col);
        ResetBoardTile(row, col);
        UnlockBoardTileMovement(row, col);
    }

    private void LockTile(int row, int col)
    {
        LockTileLayer(row, col);
        // Cells that TutorialBoardController reports as highlighted keep their raised graphics
        // while their overlay cell is still locked.
        if (!Singleton<TutorialBoardController>.Instance.IsHighlightedTile(row, col)) DarkenBoardTile(row, col);
    }

    private void UnlockTileLayer(int row, int col)
    {
        TutorialTileLayer tileLayer = GetTileLayer(row, col);
        if (tileLayer != null)
        {
            tileLayer.Unlock();
        }
    }

    private void LockTileLayer(int row, int col)
    {
        TutorialTileLayer tileLayer = GetTileLayer(row, col);
        if (tileLayer != null)
        {
            tileLayer.Lock();
        }
    }

    #region BoardTile Modification

    /// <summary>
    /// Raises the tile into the Tutorials layer and TileFront sorting layer. DarkenBoardTile below
    /// uses BoardTile and Tiles instead, and each call records new movers.
    /// </summary>
    private void HighlightBoardTile(int row, int col)
    {
        AbstractTile boardTile = GetBoardTile(row, col);
        if (boardTile == null) return;
        ApplyLayerInBoardTile(boardTile, LAYER_TUTORIALS);
        ApplySortingLayerInBoardTile(boardTile, SORTING_LAYER_TILEFRONT);
    }

    private void DarkenBoardTile(int row, int col)
    {
        AbstractTile boardTile = GetBoardTile(row, col);
        if (boardTile == null) return;
        ApplyLayerInBoardTile(boardTile, LAYER_BOARDTILE);
        ApplySortingLayerInBoardTile(boardTile, SORTING_LAYER_TILES);
    }

    private void ResetBoardTile(int row, int col)
    {
        AbstractTile boardTile = GetBoardTile(row, col);
        if (boardTile == null) return;
        ResetLayerInBoardTile(boardTile);
        ResetSortingLayerInBoardTile(boardTile);
    }

    private void ApplyLayerInBoardTile(AbstractTile boardTile, string layer)
    {
        TileGraphicsLayerMover mover = new TileGraphicsLayerMover(boardTile);
        mover.ChangeLayers(layer);
        layerMovers.Add(mover);
    }

    /// <summary>
    /// Finds the first mover recorded for this tile, resets it and removes it. When no mover was
    /// recorded, the tile is left as it is.
    /// </summary>
    private void ResetLayerInBoardTile(AbstractTile boardTile)
    {
        TileGraphicsLayerMover mover = layerMovers.Find(delegate (TileGraphicsLayerMover x)
        {
            return x.tile == boardTile;
        });

        if (mover == null) return;
        mover.ResetLayers();
        layerMovers.Remove(mover);
    }

    private void ApplySortingLayerInBoardTile(AbstractTile boardTile, string sortingLayer)
    {
        TileGraphicsSortingMover mover = new TileGraphicsSortingMover(boardTile);
        mover.ChangeSortingLayerOnSprites(sortingLayer);
        mover.ChangeSortingLayerOnMeshes(sortingLayer);
        mover.ChangeSortingLayerOnParticles(sortingLayer);
        // After switching sorting layers, pushes the sorting orders up by fixed amounts: 5 for
        // sprites, 20 for meshes and particles.
        mover.PushSortingOrdersOnSprites(5);
        mover.PushSortingOrdersOnMeshes(20);
        mover.PushSortingOrdersOnParticles(20);

        graphicsMovers.Add(mover);
    }

    private void ResetSortingLayerInBoardTile(AbstractTile boardTile)
    {
        TileGraphicsSortingMover mover = graphicsMovers.Find(delegate (TileGraphicsSortingMover x)
        {
            return x.tile == boardTile;
        });

        if (mover == null) return;
        mover.ResetGraphicsSortings();
        graphicsMovers.Remove(mover);
    }

    private void ResetAllLayers()
    {
        for (int i = 0; i < layerMovers.Count; i++)
        {
            TileGraphicsLayerMover mover = layerMovers[i];
            if (mover == null) continue;
            mover.ResetLayers();
        }
        layerMovers.Clear();
    }

    private void ResetAllSortingLayers()
    {
        for (int i = 0; i < graphicsMovers.Count; i++)
        {
            TileGraphicsSortingMover mover = graphicsMovers[i];
            if (mover == null) continue;
            mover.ResetGraphicsSortings();
        }
        graphicsMovers.Clear();
    }

    #endregion

    private void LockBoardTileMovement(int row, int col)
    {
        AbstractTile boardTile = GetBoardTile(row, col);
        if (boardTile == null) return;
        // Only tiles that are currently moveable are locked and recorded, so a later unlock cannot
        // free a tile that was already fixed.
        if (boardTile.IsUserMoveable)
        {
            boardTile.IsUserMoveable = false;
            lockedMoveableBoardTiles.Add(boardTile);
        }
    }

    private void UnlockBoardTileMovement(int row, int col)
    {
        AbstractTile boardTile = GetBoardTile(row, col);
        if (boardTile == null) return;

        // Restores movement only when the tile is still unmoveable and this controller recorded
        // it.
        if (!boardTile.IsUserMoveable && lockedMoveableBoardTiles.Contains(boardTile))
        {
            boardTile.IsUserMoveable = true;
            lockedMoveableBoardTiles.Remove(boardTile);
        }
    }

    private TutorialTileLayer GetTileLayer(int row, int col)
    {
        if (tileLayersMatrix == null) return null;
        // Out-of-range or empty cells yield null, so callers may pass any coordinates.
        if (row < 0 || row >= tileLayersMatrix.GetLength(0) || col < 0 || col >= tileLayersMatrix.GetLength(1) || tileLayersMatrix[row, col] == null) return null;
        return tileLayersMatrix[row, col];
    }

    private AbstractTile GetBoardTile(int row, int col)
    {
        if (activeBoardData == null) return null;
        // Same rule for board tiles: out-of-range or empty cells return null instead of throwing.
        if (row < 0 || row >= activeBoardData.numRows || col < 0 || col >= activeBoardData.numColumns || activeBoardData[row, col] == null) return null;
        AbstractTile boardTile = activeBoardData[row, col].Tile;
        return boardTile;
    }

    private void GenerateBackground(Board board, Camera camera, GameObject parent)
    {
        if (backgroundPrefab == null) return;
        TutorialEmptyLayer prefabEmptyLayer = backgroundPrefab.GetComponent<TutorialEmptyLayer>();
        if (prefabEmptyLayer == null) return;

        Vector3 cameraPos = camera.transform.position;
        Vector3 boardTilePos = board.transform.position;

        GameObject instantiatedLayer = Instantiate(backgroundPrefab);
        // Attaches to the parent of the given object, one level above what the caller passed.
        instantiatedLayer.transform.SetParent(parent.transform.parent);

        // Centres the background on the camera in x and y, at the board's depth.
        float x = cameraPos.x;
        float y = cameraPos.y;
        float z = boardTilePos.z;
        instantiatedLayer.transform.position = new Vector3(x, y, z);

        backgroundLayer = instantiatedLayer.GetComponent<TutorialEmptyLayer>();
    }

    private void UnLockAllBoardTilesMovement()
    {
        if (activeBoardData == null) return;
        // Loops over columns outside and rows inside, passing (j, i) so the arguments are still
        // (row, col).
        for (int i = 0; i < activeBoardData.numColumns; i++)
        {
            for (int j = 0; j < activeBoardData.numRows; j++)
            {
                UnlockBoardTileMovement(j, i);
            }
        }
        // Clearing the list afterwards also drops records of tiles that could not be found during
        // this pass.
        lockedMoveableBoardTiles.Clear();
    }

    private IEnumerator LockAllBoardTilesMovement()
    {
        lockingMovement = true;
        // Waits until the board is stable, not reshuffling and not stabilizing after a shuffle,
        // then one more frame end before locking every moveable tile.
        while (Singleton<Match3Manager>.Instance.logic.IsBoardStable == false || 
            Singleton<Match3Manager>.Instance.boardShuffleController.IsBoardReshuffling || 
            Singleton<Match3Manager>.Instance.boardShuffleController.IsBoardPostShuffleStabilizing) yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();
        for (int i = 0; i < activeBoardData.numColumns; i++)
        {
            for (int j = 0; j < activeBoardData.numRows; j++)
            {
                LockBoardTileMovement(j, i);
            }
        }
        lockingMovement = false;
    }
    #endregion
}
