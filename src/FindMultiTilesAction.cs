/*
 * Extends the single-tile search to several tile kinds. GetTiles gathers board tiles that match
 * any tilesInfo entry, leaving out tiles that match excludeTilesInfo or lie in excluded zones. The
 * base class then filters by possible matches, falls back and picks one tile as usual. InitData
 * also registers one objective entry per tile kind.
 */
using System.Collections.Generic;
using ObnoNex.Utils;

public class FindMultiTilesAction : FindTileAction
{

    [System.Serializable]
    public class FindMultiTilesActionData : FindTileActionData
    {
        public List<TileSpawnInfo> tilesInfo = new List<TileSpawnInfo>();
        public List<TileSpawnInfo> excludeTilesInfo = new List<TileSpawnInfo>();

        public FindMultiTilesActionData() : base()
        {
            tilesInfo = new List<TileSpawnInfo>();
        }

        public FindMultiTilesActionData(FindMultiTilesActionData other) : base(other)
        {
            // The lists are shared by reference with the source, so the runtime data and
            // editorData hold the same list instances.
            this.tilesInfo = other.tilesInfo;
            this.excludeTilesInfo = other.excludeTilesInfo;
        }

        public override Dictionary<string, object> Serialize()
        {
            var dic = base.Serialize();
            // The lists themselves go into the dictionary; they are not turned into per-item
            // dictionaries.
            dic.Add("tilesInfo", tilesInfo);
            dic.Add("excludeTilesInfo", excludeTilesInfo);
            return dic;
        }

        public override void Deserialize(object actionSerializer)
        {
            base.Deserialize(actionSerializer);
            var dic = (Dictionary<string, object>)actionSerializer;

            TileSpawnInfo.DeserializeToList(dic, "tilesInfo", tilesInfo);
            TileSpawnInfo.DeserializeToList(dic, "excludeTilesInfo", excludeTilesInfo);
        }
    }

    /// <summary>
    /// A separate field from FindTileAction.editorData, which this class leaves unset; Deserialize
    /// fills this one.
    /// </summary>
    public FindMultiTilesActionData editorData;
    protected FindMultiTilesActionData Data { get { return (FindMultiTilesActionData)data; } }

    /// <summary>
    /// Replaces the base InitData without calling it, so objectives come from tilesInfo instead of
    /// the single tileInfo. If an ObjetiveHelper is already on the object, it is kept and not given
    /// these objectives.
    /// </summary>
    public override void InitData()
    {
        this.data = new FindMultiTilesActionData(this.editorData);

        ObjetiveHelper objetiveHelper = gameObject.GetComponent<ObjetiveHelper>();
        if (objetiveHelper == null)
        {
            objetiveHelper = gameObject.AddComponent<ObjetiveHelper>();
            objetiveHelper.SetObjetive(GetObjectiveTiles());
        }
    }

    public List<ObjectiveTileData> GetObjectiveTiles()
    {
        var res = new List<ObjectiveTileData>();
        foreach (var info in Data.tilesInfo)
        {
            res.Add(new ObjectiveTileData(info.tileType, info.tileColor, 1));
        }

        return res;
    }

    protected override List<AbstractTile> GetTiles()
    {
        var res = new List<AbstractTile>();
        foreach (var info in Data.tilesInfo)
        {
            // Each kind is queried on its own; a tile matched by two kinds is added only once
            // because of the Contains check.
            var tiles = StarWarsUtils.Instance.GetTilesOnBoard(info, Data.excludeTilesInfo, Data.excludeZones);
            if(tiles != null && tiles.Count > 0)
            { 
                foreach (var tile in tiles)
                {
                    if(tile != null && !res.Contains(tile))
                    {
                        res.Add(tile);
                    }
                }
            }
        }


        return res;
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
        editorData = new FindMultiTilesActionData();
        editorData.Deserialize(jsonData);
    }
}
