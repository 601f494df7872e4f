/*
 * Clears a rectangle of board tiles around a position kept in the owner's temporal data. OnEnter
 * works out the position and size, adds the configured offsets, and starts a coroutine that runs a
 * set number of waves. Each wave waits, collects the board pieces in the rectangle, breaks at most
 * one cage panel that covers them, and destroys each piece's tile and possibly a layer of the
 * piece itself. The finish is raised after the last wave.
 */
using System.Collections;
using System.Collections.Generic;
using ElmeNex.Core.Utils;
using ObnoNex.Utils;
using UnityEngine;

public class DestroyTilesAction : AbstractAction
{
    public DestroyTilesActionData editorData = new DestroyTilesActionData();

    public DestroyTilesAction() { }
    
    protected DestroyTilesActionData Data { get { return (DestroyTilesActionData)data;} }
    
    public override void InitData()
    {
        data = new DestroyTilesActionData(editorData);
    }

    public override void InitComponent()
    {
        base.InitComponent();
    }

    public override void OnEnter()
    {
        base.OnEnter();
        // A custom key from the data overrides the default board-piece key, so another action can
        // supply the position under any name.
        string key = string.IsNullOrEmpty(Data.keyForManageData) ? boardPieceKey : Data.keyForManageData;
        object value = GetTemporalData(key);
        // (-1,-1) acts as a "no position" marker. When it is read, no destruction runs and no
        // finish is raised.
        Vector2 boardPos = value != null ? (Vector2) value : new Vector2(-1, -1);
        Vector2 size = new Vector2(1, 1);
        if(!Data.forceSizeOne)
        {
            object newValue = GetTemporalData(sizeOnBoardKey);
            // Without forceSizeOne, the size comes from temporal data, or failing that from the
            // character's size on the board.
            size = newValue != null ? (Vector2)newValue : Character.Animator.sizeOnBoard;
        }

        if (!boardPos.Equals(new Vector2(-1, -1)))
        {
            // For example, position (2,3) and size (2,2) with offsetPosition (-1,0) and offsetSize
            // (2,0) destroy at (1,3) with size (4,2).
            Vector2 destroyPos = boardPos + Data.offsetPosition;
            Vector2 destroySize = size + Data.offsetSize;
            DestroyTiles(destroyPos, destroySize);
        }
    }
    
    public override Dictionary<string, object> Serialize()
    {
        return new Dictionary<string, object>
        {
            {GetType().Name, data.Serialize()}
        };
    }
    
    public override void Deserialize(object jsonData)
    {
        editorData = new DestroyTilesActionData();
        editorData.Deserialize(jsonData);
    }

    private void DestroyTiles(Vector2 boardPos, Vector2 size)
    {
        StartCoroutine(DoWaveDestroy(boardPos, size));
    }
    
    /// <summary>
    /// Waves run one after another, and the finish is raised once, after the last. waves is 1 by
    /// default but loads as 0 when the key is absent, and 0 waves run nothing.
    /// </summary>
    private IEnumerator DoWaveDestroy(Vector2 boardPos, Vector2 size)
    {
        for(int i = 0; i < Data.waves; i++)
        {
            yield return StartCoroutine(DestroyTilesAsync(boardPos, size));
        }
        RaiseOnFinishAction();
    }
    
    private IEnumerator DestroyTilesAsync(Vector2 boardPos, Vector2 size)
    {
        BoardData board = Singleton<Match3Manager>.Instance.boardData;

        // Each wave waits delayBetweenRows before it acts, the first wave included.
        yield return new WaitForSeconds(Data.delayBetweenRows);
        
        List<AbstractBoardPiece> affectedPieces = Singleton<StarWarsUtils>.Instance.GetBoardPieces(boardPos, size);
        List<CagePanel> cagePanels = CagePanel.allCagePanels;
        
        bool found = false;
        // Both loops break on the first cage panel that covers any affected piece, so each wave
        // breaks at most one cage panel.
        foreach (CagePanel cp in cagePanels)
        {
            foreach (AbstractBoardPiece cpp in cp.GetCoveredPieces())
            {
                if (affectedPieces.Contains(cpp))
                {
                    cp.DestroyCagePanel(false);
                    found = true;
                    break;
                }
            }

            if (found)
                break;
        }
        

        foreach (AbstractBoardPiece blp in affectedPieces)
        {
            DestroyPieceAndTile(blp);
        }

        if (Data.updateRender)
            Match3BoardRenderer.LaunchEventBordersNeedRecalculation();

        // Asks the match-3 logic to check board stability after the changes, which lets the board
        // react to the cleared tiles.
        Singleton<Match3Manager>.Instance.logic.TryCheckStableBoard();
    }

    private void DestroyPieceAndTile(AbstractBoardPiece piece)
    {
        if (piece != null)
        {
            AbstractTile tile = piece.Tile;
            bool tileDestHasBeenChecked = false;

            // Only tiles that pass IsTileType are touched. The board piece can still be affected
            // even when its tile is skipped or missing.
            if (tile != null && IsTileType(tile))
            {
                if (Data.destroyWithPoints)
                {
                    if (Data.forceFullDestroy)
                    {
                        tile.destroyedBy = Character.characterName;
                        tile.ForceTileDestroy(true, true, true, true);
                        tileDestHasBeenChecked = true;
                    }
                    else
                    {
                        // The counter is compared against a float, so 2.5 layers runs three times
                        // (i = 0, 1, 2). A value of 0 runs none and leaves the board piece open to
                        // damage below.
                        for(int i = 0; i < Data.layersToDestroy; i++)
                        {
                            tile.destroyedBy = Character.characterName;
                            tile.Destroy(true, true, true, true);
                            tileDestHasBeenChecked = true;
                        }
                    }
                }
                else
                {
                    // Removing the tile without points does not set tileDestHasBeenChecked, so the
                    // board piece below is processed too.
                    GameObject.DestroyImmediate(tile.gameObject);
                }
            }

            // The board piece is damaged only when no point-scoring tile destruction happened, and
            // only for layered pieces.
            if (Data.destroyBoardPiece && !tileDestHasBeenChecked && piece is LayeredBoardPiece)
            {
                LayeredBoardPiece layeredPiece = (LayeredBoardPiece)piece;

                if (Data.forceFullDestroy)
                {
                    layeredPiece.ForceDestroy();
                }
                else
                {
                    // Without forceFullDestroy, exactly one layer is removed per wave.
                    layeredPiece.ManualSetLayers(layeredPiece.NumLayers - 1);
                }
            }
        }
    }

    protected virtual bool IsTileType(AbstractTile tile)
    {
        // When specificType is off, every tile matches.
        return !Data.specificType || tile.tileType == Data.tileType;
    }

    [System.Serializable]
    public class DestroyTilesActionData : AbstractActionData
    {
        [TileType]
        public int tileType = 0;
        public bool specificType = false;
        public int waves = 1;
        public float layersToDestroy = 1;
        public float delayBetweenRows = 0.1f;
        public bool forceFullDestroy = false;
        public bool updateRender = true;
        public bool destroyBoardPiece = true;
        public bool destroyWithPoints = true;
        public bool forceSizeOne = false;
        public Vector2 offsetPosition = new Vector2(0, 0);
        public Vector2 offsetSize = new Vector2(0, 0);

        public DestroyTilesActionData() { }

        public DestroyTilesActionData(DestroyTilesActionData other) : base(other)
        {
            specificType = other.specificType;
            tileType = other.tileType;
            waves = other.waves;
            layersToDestroy = other.layersToDestroy;
            delayBetweenRows = other.delayBetweenRows;
            forceFullDestroy = other.forceFullDestroy;
            updateRender = other.updateRender;
            destroyBoardPiece = other.destroyBoardPiece;
            destroyWithPoints = other.destroyWithPoints;
            forceSizeOne = other.forceSizeOne;
            offsetPosition = other.offsetPosition;
            offsetSize = other.offsetSize;
        }

        public override Dictionary<string, object> Serialize()
        {
            var serialize = base.Serialize();
            serialize.Add("specificType", specificType);
            serialize.Add("tileType", tileType);
            serialize.Add("waves", waves);
            serialize.Add("layersToDestroy", layersToDestroy);
            serialize.Add("delayBetweenRows", delayBetweenRows);
            serialize.Add("forceFullDestroy", forceFullDestroy);
            serialize.Add("updateRender", updateRender);
            serialize.Add("destroyBoardPiece", destroyBoardPiece);
            serialize.Add("destroyWithPoints", destroyWithPoints);
            serialize.Add("forceSizeOne", forceSizeOne);
            // Offsets are written as ints, so fractional parts are truncated. For example, 1.7 is
            // saved as 1.
            serialize.Add("offsetPositionX", (int)offsetPosition.x);
            serialize.Add("offsetPositionY", (int)offsetPosition.y);
            serialize.Add("offsetSizeX", (int)offsetSize.x);
            serialize.Add("offsetSizeY", (int)offsetSize.y);
            return serialize;
        }

        public override void Deserialize(object jsonData)
        {
            base.Deserialize(jsonData);
            var dataList = (Dictionary<string, object>)jsonData;
            
            specificType = StarWarsUtils.TryGetValue(dataList, "specificType", false);
            tileType = StarWarsUtils.TryGetValue(dataList, "tileType", 0);
            waves = StarWarsUtils.TryGetValue(dataList, "waves", 0);
            // As with waves, a missing layersToDestroy or delayBetweenRows loads as 0 rather than
            // the field defaults of 1 and 0.1.
            layersToDestroy = StarWarsUtils.TryGetValue(dataList, "layersToDestroy", 0f);
            delayBetweenRows = StarWarsUtils.TryGetValue(dataList, "delayBetweenRows", 0f);
            forceFullDestroy = StarWarsUtils.TryGetValue(dataList, "forceFullDestroy", false);
            updateRender = StarWarsUtils.TryGetValue(dataList, "updateRender", true);
            destroyBoardPiece = StarWarsUtils.TryGetValue(dataList, "destroyBoardPiece", true);
            destroyWithPoints = StarWarsUtils.TryGetValue(dataList, "destroyWithPoints", true);
            forceSizeOne = StarWarsUtils.TryGetValue(dataList, "forceSizeOne", false);
            offsetPosition.x = StarWarsUtils.TryGetValue(dataList, "offsetPositionX", 0);
            offsetPosition.y = StarWarsUtils.TryGetValue(dataList, "offsetPositionY", 0);
            offsetSize.x = StarWarsUtils.TryGetValue(dataList, "offsetSizeX", 0);
            offsetSize.y = StarWarsUtils.TryGetValue(dataList, "offsetSizeY", 0);
        }
    }
}
