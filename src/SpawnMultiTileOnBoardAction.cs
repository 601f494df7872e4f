/*
 * Extends the single-tile spawn action so that each spawn takes its tile from a list of
 * type-and-color entries, either in order or at random. InitData copies the editor data. If the
 * object has no ObjetiveHelper yet, it adds one that lists each entry as an objective with count
 * 1. The base spawn coroutine calls UpdateTileInfoToSpawn, which this class overrides to set
 * tileType and tileColor from the chosen entry.
 */
using ObnoNex.Game.Match3Engine.GameFlow;
using UnityEngine;
using System.Collections.Generic;
using System;
using ObnoNex.Utils;
using ElmeNex.Core.Utils;

using JsonFx.Json;

public class SpawnMultiTileOnBoardAction : SpawnTileOnBoardAction
{
    #region DataClass
    [System.Serializable]
    public class SpawnMultiTileOnBoardActionData : SpawnTileOnBoardActionData
    {
        public List<TileSpawnInfo> tilesInfo = new List<TileSpawnInfo>();
        /// <summary>
        /// When true, each spawn picks an entry at random; otherwise entries are used in list
        /// order.
        /// </summary>
        public bool random = false;

        public SpawnMultiTileOnBoardActionData(SpawnMultiTileOnBoardAction.SpawnMultiTileOnBoardActionData other) : base(other)
        {
            this.tilesInfo = other.tilesInfo;
            this.random = other.random;
        }

        public SpawnMultiTileOnBoardActionData()
        {
            tilesInfo = new List<TileSpawnInfo>();
            this.random = false;
        }

        public override void InitFlags()
        {
            base.InitFlags();
            showInLevelEditor = true;
        }

        public override Dictionary<string, object> Serialize()
        {
            Dictionary<string, object> dictionary = base.Serialize();
            dictionary.Add("tilesInfo", this.tilesInfo);
            dictionary.Add("random", this.random);
            return dictionary;
        }

        public override void Deserialize(object jsonData)
        {
            base.Deserialize(jsonData);
            Dictionary<string, object> dictionary = (Dictionary<string, object>)jsonData;
            this.random = StarWarsUtils.TryGetValue<bool>(dictionary, "random", false);
            TileSpawnInfo.DeserializeToList(dictionary, "tilesInfo", this.tilesInfo);
        }
    }
    #endregion
    #region Vars
    public SpawnMultiTileOnBoardActionData editorData;
    protected new SpawnMultiTileOnBoardActionData Data { get { return (SpawnMultiTileOnBoardActionData)this.data; } }
    /// <summary>
    /// Position in tilesInfo of the last entry used. It starts at -1 so that the first ordered pick
    /// is entry 0.
    /// </summary>
    private int index = -1;
    #endregion
    #region LifeCicle
    public override void InitData()
    {
        this.data = new SpawnMultiTileOnBoardActionData(editorData);
        // GetObjectiveTiles reads Data, so it must run after data is assigned above. A helper that
        // already exists keeps its own objectives.
        ObjetiveHelper objetiveComponent = gameObject.GetComponent<ObjetiveHelper>();
        if (objetiveComponent == null)
        {
            objetiveComponent = gameObject.AddComponent<ObjetiveHelper>();
            objetiveComponent.SetObjetive(GetObjectiveTiles());
        }
    }

    public List<ObjectiveTileData> GetObjectiveTiles()
    {
        List<ObjectiveTileData> objetiveList = new List<ObjectiveTileData>();
        SpawnMultiTileOnBoardActionData lData = Data;
        foreach (AbstractActionData.TileSpawnInfo item in lData.tilesInfo)
        {
            // One objective per entry, each with count 1, so duplicate entries give duplicate
            // objectives.
            objetiveList.Add(new ObjectiveTileData(item.tileType, item.tileColor, 1));
        }
        
        return objetiveList;
    }

    public override void InitComponent()
    {
        base.InitComponent();
    }
    #endregion
    #region PublicAPI
    protected override void UpdateTileInfoToSpawn()
    {
        // With no entries, tileType and tileColor keep their previous values, which are -1 before
        // any spawn.
        if (Data.tilesInfo != null && Data.tilesInfo.Count > 0)
        {
            if (Data.random)
            {
                // The int overload of Range excludes the maximum, so any index from 0 to Count-1
                // can be picked, with repeats.
                index = UnityEngine.Random.Range(0, Data.tilesInfo.Count);
            }
            else
            {
                // Cycles through the list: with three entries, successive calls give 0, 1, 2, 0.
                index++;
                if (index >= Data.tilesInfo.Count)
                {
                    index = 0;
                }
            }
            AbstractActionData.TileSpawnInfo tileSpawnInfo = Data.tilesInfo[index];
            tileType = tileSpawnInfo.tileType;
            // An entry marked by color, or with color 0, gets a random generic color from the
            // spawn controller; otherwise the entry's own color is used.
            tileColor = (tileSpawnInfo.isByColor || tileSpawnInfo.tileColor == 0) ? RuleEntry.genericColors[Match3Manager.Instance.probabilisticSpawnController.GetRandomTileColor()] : tileSpawnInfo.tileColor;
        }
    }

    public override Dictionary<string, object> Serialize()
    {
        return new Dictionary<string, object>
        {
            {this.GetType().Name, this.data.Serialize()}
        };
    }

    public override void Deserialize(object jsonData)
    {
        editorData = new SpawnMultiTileOnBoardActionData();
        editorData.Deserialize(jsonData);
    }

    #endregion
}
