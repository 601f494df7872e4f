/*
 * Picks one board tile for later actions and publishes its cell in temporal data as a Vector2
 * (col, row), under keyForManageData, or under boardPieceKey when that is empty. The search falls
 * back from the configured tiles to tiles named by collect-tile win conditions, and then to plain
 * tiles. At each stage it prefers tiles that are part of a possible match, and it shuffles before
 * the random pick. The chosen tile gets cantBeTarget so other actions skip it; RaiseOnFinishAction
 * starts a coroutine that clears this mark at end of frame, and DestroyComponent moves that
 * coroutine to the utils singleton if this component goes away first.
 */
using System.Collections;
using System.Collections.Generic;
using ElmeNex.Core.Utils;
using ObnoNex.Utils;
using UnityEngine;
using TileSpawnInfo = AbstractAction.AbstractActionData.TileSpawnInfo;

public class FindTileAction : AbstractAction
{
    [System.Serializable]
    public class FindTileActionData : AbstractActionData
    {
        public TileSpawnInfo tileInfo = new TileSpawnInfo();
        public List<BoardZone> excludeZones = new List<BoardZone>();
        public int number = 1;
        public bool priorizePossibleMatches = true;
        public bool findTileTypeByWinConditionIfNotExist = true;
        public bool findNormalTilesIfNotExist = true;

        public FindTileActionData() : base()
        {

        }

        /// <summary>
        /// Shallow copy: tileInfo and excludeZones are the same objects as in the source.
        /// </summary>
        public FindTileActionData(FindTileActionData other) : base(other)
        {
            this.tileInfo = other.tileInfo;
            this.excludeZones = other.excludeZones;
            this.number = other.number;
            this.priorizePossibleMatches = other.priorizePossibleMatches;
            this.findTileTypeByWinConditionIfNotExist = other.findTileTypeByWinConditionIfNotExist;
            this.findNormalTilesIfNotExist = other.findNormalTilesIfNotExist;
        }

        public override Dictionary<string, object> Serialize()
        {
            // An empty zone list is replaced by one default zone before writing; this also changes
            // this object, so after Serialize excludeZones holds that zone.
            if(this.excludeZones == null || excludeZones.Count == 0)
            {
                this.excludeZones = new List<BoardZone>();
                excludeZones.Add(new BoardZone(0,0,0,8));
            }

            var dic = base.Serialize();
            dic.Add("number", number);
            dic.Add("priorizePossibleMatches", priorizePossibleMatches);
            dic.Add("findTileTypeByWinConditionIfNotExist", findTileTypeByWinConditionIfNotExist);
            dic.Add("findNormalTilesIfNotExist", findNormalTilesIfNotExist);
            dic.Add("tileInfo", tileInfo.Serialize());
            // Stores the List<BoardZone> itself; the second branch of Deserialize reads that
            // shape.
            dic.Add("excludeZones", excludeZones);
            return dic;
        }

        public override void InitFlags()
        {
            base.InitFlags();
            showInLevelEditor = true;
        }

        public override void Deserialize(object actionSerializer)
        {
            base.Deserialize(actionSerializer);
            var dic = (Dictionary<string, object>)actionSerializer;

            // tileInfo is required: indexing a missing key throws KeyNotFoundException, unlike the
            // other fields, which fall back to defaults.
            tileInfo.Deserialize(dic["tileInfo"]);
            number = StarWarsUtils.TryGetValue<int>(dic, "number", 1);
            priorizePossibleMatches = StarWarsUtils.TryGetValue<bool>(dic, "priorizePossibleMatches", true);
            findTileTypeByWinConditionIfNotExist = StarWarsUtils.TryGetValue<bool>(dic, "findTileTypeByWinConditionIfNotExist", true);
            findNormalTilesIfNotExist = StarWarsUtils.TryGetValue<bool>(dic, "findNormalTilesIfNotExist", true);

            // Zones read here are appended to excludeZones, after whatever it already held.
            if (dic.ContainsKey("excludeZones"))
            {
                //Parseo Un solo campo
                var obj = dic["excludeZones"] as object[];
                // JSON-parsed data gives an object[] of dictionaries; any missing coordinate
                // becomes -1.
                if (obj != null && obj.Length > 0)
                { 
                    var exeluded = obj;
                    if (exeluded != null)
                    {
                        foreach (Dictionary<string, object> item in exeluded)
                        {
                            int rangeOriginRow = StarWarsUtils.TryGetValue<int>(item, "rangeOriginRow", -1);
                            int rangeOriginCol = StarWarsUtils.TryGetValue<int>(item, "rangeOriginCol", -1);
                            int rangeEndRow = StarWarsUtils.TryGetValue<int>(item, "rangeEndRow", -1);
                            int rangeEndCol = StarWarsUtils.TryGetValue<int>(item, "rangeEndCol", -1);
                            excludeZones.Add(new BoardZone(rangeOriginRow, rangeOriginCol, rangeEndRow, rangeEndCol));
                        }
                    }
                }
                else
                {
                    //Parseo un objeto entero
                    var zones = dic["excludeZones"] as List<BoardZone>;
                    // Covers a dictionary taken straight from Serialize, which holds a
                    // List<BoardZone>; each zone is rebuilt as a new BoardZone.
                    if (zones != null)
                    {
                        foreach (var z in zones)
                        {
                            excludeZones.Add(new BoardZone(z.rangeOriginRow, z.rangeOriginCol, z.rangeEndRow, z.rangeEndCol));
                        }
                    }
                }
            }
        }
    }

    public FindTileActionData editorData;

    protected FindTileActionData Data { get { return (FindTileActionData)this.data; } }

    /// <summary>
    /// The tile this action marked with cantBeTarget, kept so the mark can be cleared; null when
    /// the pick was already marked or nothing was found.
    /// </summary>
    AbstractTile cachedTile;

    /// <summary>
    /// Adds an ObjetiveHelper for this tile kind only when the object has none; an existing helper
    /// is left as it is.
    /// </summary>
    public override void InitData()
    {
        this.data = new FindTileActionData(this.editorData);

        ObjetiveHelper objetiveHelper = gameObject.GetComponent<ObjetiveHelper>();
        if(objetiveHelper == null)
        {
            objetiveHelper = gameObject.AddComponent<ObjetiveHelper>();
            objetiveHelper.SetObjetive(GetObjectiveTiles());
        }
    }

    public override void OnEnter()
    {
        base.OnEnter();
        FindTiles();
        RaiseOnFinishAction();
    }

    public List<ObjectiveTileData> GetObjectiveTiles()
    {
        return new List<ObjectiveTileData>()
        {
            new ObjectiveTileData(Data.tileInfo.tileType, Data.tileInfo.tileColor, 1)
        };
    }

    void FindTiles()
    {
        // Clears the previous result and reservation before searching.
        SetTemporalData(Data.keyForManageData, null);
        cachedTile = null;

        var tiles = FindValidTiles(Data.tileInfo);
        if(tiles != null && tiles.Count > 0)
        {
            // The int overload of Range excludes the upper bound, so the index stays inside the
            // list; for example 4 tiles give 0 to 3.
            var rnd = UnityEngine.Random.Range(0, tiles.Count);
            var bestTile = tiles[rnd];

            var bp = bestTile.BoardPiece.BoardPosition;
            // x holds the column and y the row; DisplayEffectAction reads the value back in that
            // form.
            var pos = new Vector2(bp.col, bp.row);

            // A tile already reserved by another action can still be chosen but is not re-marked,
            // so this action never clears a mark it did not set.
            if (!bestTile.cantBeTarget)
            {
                bestTile.cantBeTarget = true;
                cachedTile = bestTile;
            }

            var key = string.IsNullOrEmpty(Data.keyForManageData) ? boardPieceKey : Data.keyForManageData;
            SetTemporalData(key, pos);
        }
        else
        {
            Debug.Log("FIND TILES ACTION - TILE NOT FOUND");
            var key = string.IsNullOrEmpty(Data.keyForManageData) ? boardPieceKey : Data.keyForManageData;
            // (-1, -1) tells readers such as DisplayEffectAction that no tile was found.
            SetTemporalData(key, new Vector2(-1, -1));
        }
    }

    /// <summary>
    /// FindMultiTilesAction overrides this to search several tile kinds.
    /// </summary>
    protected virtual List<AbstractTile> GetTiles()
    {
        return StarWarsUtils.Instance.GetTilesOnBoard(Data.tileInfo, Data.excludeZones);
    }

    private List<AbstractTile> FindValidTiles(TileSpawnInfo tileInfo)
    {
        // Each stage runs only when the previous one returned nothing: configured tiles first,
        // then win-condition tiles, then plain tiles.
        List<AbstractTile> tiles = FindByUserDefine();
        Debug.Log(" - FindByUserDefine: " + tiles.Count);
        if(tiles == null || tiles.Count == 0)
        {
            tiles = FindByWinCondition(tileInfo);
            if (tiles == null || tiles.Count == 0)
            {
                tiles = FindOtherNormal(tileInfo);
                Debug.Log(" - FindOtherNormal: " + tiles.Count);
            }
            else
            {
                Debug.Log(" - FindByWinCondition: " + tiles.Count);
            }
        }

        // The shuffle and the random index in FindTiles both vary which candidate ends up chosen.
        tiles = StarWarsUtils.Instance.ShuffleList(tiles);
        return tiles;
    }

    private List<AbstractTile> FindByUserDefine()
    {
        List<AbstractTile> tiles = GetTiles();
        if (tiles != null && tiles.Count > 0)
        {
            if (Data.priorizePossibleMatches)
            {
                tiles = FindByPosibbleMatches(tiles);
            }
        }
        return tiles;
    }

    private List<AbstractTile> FindByWinCondition(TileSpawnInfo tileInfo)
    {
        // Only a MultipleWinConditions setup is searched; any other win condition type gives null
        // here.
        var multiW = Match3Manager.Instance.WinConditions as MultipleWinConditions;

        if (multiW != null)
        {
            foreach (var w in multiW.winConditionsList)
            {
                var wC = w as WinCollectTiles;
                if (wC != null)
                {
                    // Returns the first collect entry that has tiles on the board, and later
                    // entries are not checked. Type and colour come from the win condition, and
                    // the exclusion flags come from the configured tileInfo.
                    foreach (var t in wC.destroyTiles)
                    {
                        var onBoardTiles = StarWarsUtils.Instance.GetTilesOnBoard(
                            new TileSpawnInfo(t.tileType, t.isByColor, t.tileColor, tileInfo.excludeBlocked, tileInfo.excludeEmpty, tileInfo.findTriggersIfColor,true), 
                            Data.excludeZones
                            );
                        if(onBoardTiles != null && onBoardTiles.Count > 0)
                        {
                            if (Data.priorizePossibleMatches)
                            {
                                onBoardTiles = FindByPosibbleMatches(onBoardTiles);
                            }
                            return onBoardTiles;
                        }
                    }
                }
            }
        }

        return null;
    }

    private List<AbstractTile> FindOtherNormal(TileSpawnInfo spawnInfo)
    {
        var normalTiles = StarWarsUtils.Instance.GetTilesOnBoard(
            new TileSpawnInfo(TileType.tilePlain, false, TileColor.random, spawnInfo.excludeBlocked, spawnInfo.excludeEmpty, spawnInfo.findTriggersIfColor, true),
            Data.excludeZones
            );

        if (Data.priorizePossibleMatches)
        {
            normalTiles = FindByPosibbleMatches(normalTiles);
        }

        return normalTiles;
    }

    /// <summary>
    /// Moves the tiles that appear in any possible match out of defaultList into a new list and
    /// returns that list, or returns defaultList when none match. The caller's list changes: for
    /// [A, B, C] with B in a possible match, it returns [B] and the passed list becomes [A, C].
    /// </summary>
    private List<AbstractTile> FindByPosibbleMatches(List<AbstractTile> defaultList)
    {
        var onPossibleMatches = new List<AbstractTile>();

        if (defaultList != null && defaultList.Count > 0)
        {
            // The list comes from a pool and goes back through RecycleList after use, so no
            // reference to it may be kept.
            var possibleMatches = GenericListPool<PossibleMatch>.GetList();
            Match3Manager.Instance.matchesController.FindPossibleMatches(ref possibleMatches, true);

            foreach (var posMatch in possibleMatches)
            {
                //Ordeno los tiles que estan en los matches posibles
                for (int i = defaultList.Count - 1; i >= 0; i--)
                {
                    // Walking backwards keeps RemoveAt from shifting entries not yet visited, and
                    // a tile removed once cannot be added again for a later match.
                    if (defaultList[i] != null && posMatch.matcheableTiles.Contains(defaultList[i]))
                    {
                        onPossibleMatches.Add(defaultList[i]);
                        defaultList.RemoveAt(i);
                    }
                }
            }

            GenericListPool<PossibleMatch>.RecycleList(possibleMatches);
        }
        else
        {
            onPossibleMatches = defaultList;
        }

        // When nothing matched, no tile was removed, so defaultList is still the full original
        // list.
        return (onPossibleMatches == null || onPossibleMatches.Count == 0) ? defaultList: onPossibleMatches;
    }

    public override void RaiseOnFinishAction()
    {
        // Queues the end-of-frame clear of the reservation, then finishes.
        StartCoroutine(CheckTileCantBeTarget());
        base.RaiseOnFinishAction();
    }

    /// <summary>
    /// Keeps the mark for the rest of the frame, so other actions running in the same frame skip
    /// the tile, then releases it; does nothing when no tile was marked.
    /// </summary>
    IEnumerator CheckTileCantBeTarget()
    {
        if(cachedTile != null)
        { 
            yield return new WaitForEndOfFrame();
            if (cachedTile.cantBeTarget)
            {
                cachedTile.cantBeTarget = false;
            }
        }
    }

    public override void DestroyComponent()
    {
        base.DestroyComponent();
        // Stops a pending clear on this object, so the utils object runs it instead: the mark on
        // cachedTile still lasts until the frame ends.
        StopAllCoroutines();
        // The clear moves only when the mark is still set and the utils singleton exists; the
        // coroutine still reads cachedTile through this object.
        if (cachedTile != null && cachedTile.cantBeTarget && StarWarsUtils.IsInstanceValid)
        {
            StarWarsUtils.Instance.StartCoroutine(CheckTileCantBeTarget());
        }
    }

    public override Dictionary<string, object> Serialize()
    {
        var res = new Dictionary<string, object>() {
            { this.GetType().Name, data.Serialize() }
        };

        return res;
    }

    public override void Deserialize(object jsonData)
    {
        editorData = new FindTileActionData();
        editorData.Deserialize(jsonData);
    }
}
