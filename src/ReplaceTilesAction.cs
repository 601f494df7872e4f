/*
 * Replaces the tiles in an area of the match-3 board with a configured tile type, repeating the
 * replacement for a set number of waves. OnEnter reads the start position and the area size from
 * temporal data written by earlier actions such as SelectBoardPieceAction and
 * SelectSizeOnBoardAction, and finishes at once when no position is set. ReplaceTile(Vector2,
 * Vector2) saves each affected piece's AllowTileFalling flag in allowData and turns falling off,
 * then starts DoWaveDestroy. That coroutine runs ReplaceTilesAsync once per wave and raises the
 * finish event only after the last wave. Each wave restores the saved flags, swaps the tiles and
 * asks the board logic to re-check stability.
 */
using System.Collections.Generic;
using ElmeNex.Core.Utils;
using ObnoNex.Utils;
using UnityEngine;
using System.Collections;

public class ReplaceTilesAction : AbstractAction
{
    #region Constructors

    public ReplaceTilesAction()
        : base() {
    }

    #endregion Constructors

    #region Editor Data

    [System.Serializable]
    public class ReplaceTilesActionData : AbstractAction.AbstractActionData
    {
        /// <summary>
        /// When set, OnEnter ignores any stored size and affects a single 1x1 piece.
        /// </summary>
        public bool forceSizeOne;
        /// <summary>
        /// When set, each new tile takes the color of the tile it replaces instead of the color in
        /// tileType.
        /// </summary>
        public bool useReplacedColor;
        public AbstractActionData.TileSpawnInfo tileType = new AbstractActionData.TileSpawnInfo();
        /// <summary>
        /// Number of replacement passes over the same pieces; zero or less replaces nothing but the
        /// action still finishes.
        /// </summary>
        public int waves = 1;
        public float layersToDestroy = 1f;
        /// <summary>
        /// Seconds each wave waits before acting, so with waves = 3 and 0.1 the last swap happens
        /// about 0.3 s after OnEnter.
        /// </summary>
        public float delayBetweenRows = 0.1f;
        public bool replaceWithPoints = true;
        /// <summary>
        /// Layer count given to the new tile when it is a BlockerTile or MetalGemBlockerTile.
        /// </summary>
        public int numLayersIfTypeCan = 1;

        public ReplaceTilesActionData() {

        }

        /// <summary>
        /// InitData uses this copy so that runtime use of data works on its own object rather than
        /// on editorData.
        /// </summary>
        public ReplaceTilesActionData(ReplaceTilesActionData other)
            : base(other) {
            this.tileType = other.tileType;
            this.waves = other.waves;
            this.layersToDestroy = other.layersToDestroy;
            this.delayBetweenRows = other.delayBetweenRows;
            this.replaceWithPoints = other.replaceWithPoints;
            this.forceSizeOne = other.forceSizeOne;
            this.useReplacedColor = other.useReplacedColor;
            this.numLayersIfTypeCan = other.numLayersIfTypeCan;
        }

        public override void InitFlags() {
            base.InitFlags();
            this.showInLevelEditor = true;
        }

        public override Dictionary<string, object> Serialize() {
            Dictionary<string, object> dict = base.Serialize();

            dict.Add("tileType", this.tileType.Serialize());
            dict.Add("waves", this.waves);
            dict.Add("layersToDestroy", this.layersToDestroy);
            dict.Add("delayBetweenRows", this.delayBetweenRows);
            dict.Add("replaceWithPoints", this.replaceWithPoints);
            dict.Add("forceSizeOne", this.forceSizeOne);
            dict.Add("useReplacedColor", this.useReplacedColor);
            dict.Add("numLayersIfTypeCan", this.numLayersIfTypeCan);
            return dict;
        }

        /// <summary>
        /// The last four keys fall back to defaults that match the field initializers, while
        /// tileType must be present because the dictionary indexer throws on a missing key.
        /// </summary>
        public override void Deserialize(object jsonData) {
            base.Deserialize(jsonData);
            Dictionary<string, object> jsonDict = (Dictionary<string, object>)jsonData;

            this.tileType.Deserialize(jsonDict["tileType"]);
            this.waves = StarWarsUtils.TryGetValue<int>(jsonDict, "waves");
            this.layersToDestroy = StarWarsUtils.TryGetValue<float>(jsonDict, "layersToDestroy");
            this.delayBetweenRows = StarWarsUtils.TryGetValue<float>(jsonDict, "delayBetweenRows");
            this.replaceWithPoints = StarWarsUtils.TryGetValue<bool>(jsonDict, "replaceWithPoints", true);
            this.forceSizeOne = StarWarsUtils.TryGetValue<bool>(jsonDict, "forceSizeOne", false);
            this.useReplacedColor = StarWarsUtils.TryGetValue<bool>(jsonDict, "useReplacedColor", false);
            this.numLayersIfTypeCan = StarWarsUtils.TryGetValue<int>(jsonDict, "numLayersIfTypeCan", 1);
        }
    }

    /// <summary>
    /// Editor-side settings; InitData copies them into data, and Data casts that back for runtime
    /// use.
    /// </summary>
    public ReplaceTilesActionData editorData = new ReplaceTilesActionData();

    protected ReplaceTilesActionData Data { get { return (ReplaceTilesActionData)this.data; } }
    #endregion Editor Data

    public override void InitData() {
        this.data = new ReplaceTilesActionData(this.editorData);
    }

    #region Action Events

    public override void InitComponent() {
        base.InitComponent();
    }

    /// <summary>
    /// Original AllowTileFalling value of each affected piece, keyed by piece; cleared and refilled
    /// on every area replacement and read back by the per-piece ReplaceTile.
    /// </summary>
    private Dictionary<AbstractBoardPiece, bool> allowData = new Dictionary<AbstractBoardPiece, bool>();
    public override void OnEnter() {
        base.OnEnter();

        // A non-empty keyForManageData overrides boardPieceKey, so the position can be read from a
        // different temporal-data key.
        string pieceKey = string.IsNullOrEmpty(this.Data.keyForManageData) ? boardPieceKey : this.Data.keyForManageData;

        object tempData = GetTemporalData(pieceKey);
        // (-1,-1) is the no-position sentinel; SelectBoardPieceAction writes it once a non-looping
        // list runs out, and then this action finishes without replacing anything.
        var boardPos = tempData != null ? ((Vector2)tempData) : new Vector2(-1, -1);

        var sizeOnBoard = new UnityEngine.Vector2(1, 1);
        if (Data.forceSizeOne == false) {
            tempData = GetTemporalData(sizeOnBoardKey);
            // A stored size, such as (9,7) from SelectSizeOnBoardAction, wins; without one the
            // character animator's sizeOnBoard is used.
            sizeOnBoard = tempData != null ? ((Vector2)tempData) : this.Character.Animator.sizeOnBoard;
        }

        if (boardPos.Equals(new Vector2(-1, -1)) == false) {
            Debug.Log("REPLACING TILE --> boardPiece: " + boardPos.ToString());
            this.ReplaceTile(boardPos, sizeOnBoard);
        } else {
            this.RaiseOnFinishAction();
        }
    }

    #endregion Action Events

    public override Dictionary<string, object> Serialize() {
        Dictionary<string, object> actionData = new Dictionary<string, object>();
        actionData.Add(this.GetType().Name, this.Data.Serialize());
        return actionData;
    }

    public override void Deserialize(object jsonData) {
        this.editorData = new ReplaceTilesActionData();
        this.editorData.Deserialize(jsonData);
    }

    private void ReplaceTile(Vector2 boardPos, Vector2 size) {
        this.allowData.Clear();
        // Null entries in the returned list are skipped here and in the per-piece ReplaceTile;
        // each non-null piece is cast to Match3BoardPiece.
        List<AbstractBoardPiece> piecesToAffect = Singleton<ObnoNex.Utils.StarWarsUtils>.Instance.GetBoardPieces(boardPos, size);
        foreach(var pi in piecesToAffect) {
            if (pi != null) {
                // The original flag is saved before falling is switched off, so the wave swap can
                // put back the piece's own setting.
                this.allowData[pi] = (pi as Match3BoardPiece).AllowTileFalling;
                (pi as Match3BoardPiece).AllowTileFalling = false;
            }
        }
        // The coroutine raises the finish event, so the action stays active until every wave is
        // done.
        StartCoroutine(DoWaveDestroy(piecesToAffect));
    }

    private IEnumerator DoWaveDestroy(List<AbstractBoardPiece> pieces) {
        for (int i = 0; i < this.Data.waves; i++) {
            // Yielding on the nested coroutine makes the waves run one after another rather than
            // overlapping.
            yield return StartCoroutine(ReplaceTilesAsync(pieces));
        }
        RaiseOnFinishAction();
    }

    private IEnumerator ReplaceTilesAsync(List<AbstractBoardPiece> affectedPieces) {
        BoardData board = Singleton<Match3Manager>.Instance.boardData;

        yield return new WaitForSeconds(Data.delayBetweenRows);

        // At most one cage panel is destroyed per wave: the first one that covers any affected
        // piece. The inner break leaves the covered-piece loop and the found flag leaves the outer
        // loop.
        List<CagePanel> cagePanels = CagePanel.allCagePanels;
        bool found = false;
        foreach (CagePanel cp in cagePanels) {
            List<AbstractBoardPiece> coveredPieces = cp.GetCoveredPieces();
            foreach (AbstractBoardPiece piece in coveredPieces) {
                if (affectedPieces.Contains(piece)) {
                    cp.DestroyCagePanel(false);
                    found = true;
                    break;
                }
            }
            if (found) {
                break;
            }
        }

        foreach (AbstractBoardPiece piece in affectedPieces) {
            ReplaceTile(piece);
        }

        // Marking the board unstable before asking for a check makes the logic re-evaluate the
        // board after the swaps.
        Singleton<Match3Manager>.Instance.logic.IsBoardStable = false;
        Singleton<Match3Manager>.Instance.logic.TryCheckStableBoard();
    }

    private void ReplaceTile(AbstractBoardPiece piece) {
        if (piece != null) {
            (piece as Match3BoardPiece).AllowTileFalling = piece != null ? this.allowData[piece] : true;
            AbstractTile tile = piece.Tile;
            if (tile != null) {
                // A moving tile is left as it is for this wave; a later wave may still replace it.
                if (tile.IsMoving) {
                    Debug.Log("NOT REPLACED..... TILE WAS MOVING!!!", Color.cyan, Debug.Priority.NORMAL);
                    return;
                }
                int color = Data.tileType.tileColor;
                // With useReplacedColor, for example, a red tile becomes a red tile of the new
                // type.
                if (Data.useReplacedColor) {
                    AbstractTile oldTile = piece.Tile;
                    if (oldTile != null) {
                        color = oldTile.tileColor;
                    }
                }
                Singleton<Match3Manager>.Instance.hintsController.StopHintTiles(this, false);
                // The new tile is spawned at the piece's position before the old one is destroyed;
                // a null result skips the layer setup.
                AbstractTile newTile = Singleton<Match3Manager>.Instance.ActiveBoard.boardRenderer.SpawnSpecificTileAt(piece.BoardPosition, Data.tileType.tileType, color, false);
                tile.DestroyGameObject();
                if (newTile != null) {
                    // Layer settings apply only when the spawned type supports them; a
                    // MetalGemBlockerTile also takes the chosen color as its default color.
                    if (newTile is BlockerTile) {
                        (newTile as BlockerTile).NumLayers = Data.numLayersIfTypeCan;
                    }
                    if (newTile is MetalGemBlockerTile) {
                        (newTile as MetalGemBlockerTile).defaultTileColor = color;
                        (newTile as MetalGemBlockerTile).ForceChangeLayer(Data.numLayersIfTypeCan);
                    }
                }
            }
        }
    }
}
