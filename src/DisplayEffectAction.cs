/*
 * Spawns board effect prefabs, loaded by name from Resources, at one board cell or along a path
 * that earlier actions left in temporal data, and then finishes at once. DisplayEffectActionData
 * holds the settings and their dictionary form. InitData copies editorData into the runtime data,
 * so a Deserialize call takes effect only at the next InitData. Effects created along a path are
 * kept and destroyed with the component.
 */
using System.Collections.Generic;
using ElmeNex.Core.Utils;
using ObnoNex.Utils;
using UnityEngine;

public class DisplayEffectAction : AbstractAction
{
    /// <summary>
    /// Settings for one action; InitData builds the runtime copy through the copy constructor.
    /// </summary>
    [System.Serializable]
    public class DisplayEffectActionData : AbstractActionData
    {
        [System.Serializable]
        public enum DisplayType
        {
            boardPosition,
            boardPath,
            screen,
        }

        public ActionKey boardPieceKey;
        public DisplayType displayType;
        public string effectPrefabName;
        
        public DisplayEffectActionData(DisplayEffectActionData other) : base(other)
        {
            this.effectPrefabName = other.effectPrefabName;
            this.boardPieceKey = other.boardPieceKey;
            this.displayType = other.displayType;
        }
        public DisplayEffectActionData() : base()
        {
            effectPrefabName = string.Empty; 
            boardPieceKey = ActionKey.currentBoardPiece;
            displayType = DisplayType.boardPosition;
        }

        public override Dictionary<string, object> Serialize()
        {
            var dic = base.Serialize();
            dic.Add("effectPrefabName", effectPrefabName);
            // Enums are written as ints and Deserialize casts them back, so reordering either enum
            // changes the meaning of stored data.
            dic.Add("boardPieceKey", (int)boardPieceKey);
            dic.Add("displayType", (int)displayType);

            return dic;
        }

        public override void Deserialize(object jsonData)
        {
            base.Deserialize(jsonData);
            Dictionary<string, object> dic = (Dictionary<string, object>)jsonData;
            
            // Missing keys fall back to an empty name and to enum value 0 for both enums.
            effectPrefabName = StarWarsUtils.TryGetValue<string>(dic, "effectPrefabName", string.Empty);
            boardPieceKey = (ActionKey)StarWarsUtils.TryGetValue<int>(dic, "boardPieceKey", 0);
            displayType = (DisplayType)StarWarsUtils.TryGetValue<int>(dic, "displayType", 0);
        }
    }

    public DisplayEffectActionData editorData = new DisplayEffectActionData();
    List<BoardEffect> effectsInPath = new List<BoardEffect>();

    bool created = false;

    /// <summary>
    /// Valid only after InitData has set data; the cast throws if data holds another data type.
    /// </summary>
    protected DisplayEffectActionData Data { get { return (DisplayEffectActionData)this.data; } }

    public override void InitData()
    {
        this.data = new DisplayEffectActionData(this.editorData);
    }

    public override void InitComponent()
    {
        base.InitComponent();
    }

    /// <summary>
    /// Only effects from CreateOnPath are tracked, so the single effect made by CreateOnPos is not
    /// destroyed here.
    /// </summary>
    public override void DestroyComponent()
    {
        base.DestroyComponent();
        foreach (var effect in effectsInPath)
        {
            // Entries may already have been destroyed elsewhere; Unity's null check skips them.
            if (effect != null)
            {
                GameObject.Destroy(effect.gameObject);
            }
        }
    }

    public override void OnEnter()
    {
        base.OnEnter();

        // The screen type has no case, so it spawns nothing and the action just finishes.
        switch (Data.displayType)
        {
            case DisplayEffectActionData.DisplayType.boardPosition:
                this.CreateOnPos();
                break;
            case DisplayEffectActionData.DisplayType.boardPath:
                this.CreateOnPath();
                break;
        }

        // Finishes immediately; spawning is synchronous, so the effects are already on the board.
        RaiseOnFinishAction();
    }

    public void CreateOnPos()
    {
        var prefab = Resources.Load<BoardEffect>(Data.effectPrefabName);
        if (prefab != null)
        {
            var key = GetKeyString(Data.boardPieceKey);
            // Reads the cell a prior action stored, such as the (col, row) Vector2 written by
            // FindTileAction; with no stored data the position falls back to cell (0, 0) and the
            // size to (1, 1).
            var obj = this.GetTemporalData(key);
            var pos = obj != null ? (Vector2)obj : new Vector2(0, 0);

            obj = this.GetTemporalData(sizeOnBoardKey);
            var size = obj != null ? (Vector2)obj : new Vector2(1, 1);

            // (-1, -1) is the value FindTileAction writes when it found no tile, so nothing is
            // spawned then.
            if (!pos.Equals(new Vector2(-1, -1)) && !size.Equals(new Vector2(-1, -1)))
            {
                var instance = GameObject.Instantiate<BoardEffect>(prefab).GetComponent<BoardEffect>();
                if (instance != null)
                {
                    instance.SetOnBoard(pos, size, true);
                }
            }
        }
    }

    public void CreateOnPath()
    {
        // The created flag makes path effects spawn once per component; later OnEnter calls do
        // nothing, even with a new path.
        if(!created)
        { 
            var prefab = Resources.Load<BoardEffect>(Data.effectPrefabName);
            if (prefab != null)
            {
                var obj = this.GetTemporalData(boardPathKey);
                if (obj != null)
                {

                    var path = (List<Vector2>)obj;
                    // An empty path leaves created false, so a later call can still spawn.
                    if (path != null && path.Count > 0)
                    {
                        obj = this.GetTemporalData(AbstractAction.sizeOnBoardKey);
                        Vector2 size = obj != null ? (Vector2)obj : new Vector2(1, 1);

                        // One effect per path cell, all with the same size; for example a 3-cell
                        // path gives 3 instances, each kept in effectsInPath.
                        foreach (var pos in path)
                        {
                            var instance = GameObject.Instantiate<BoardEffect>(prefab);
                            instance.SetOnBoard(pos, size, true);
                            effectsInPath.Add(instance);
                        }

                        created = true;
                    }
                }
            }
        }
    }

    public override Dictionary<string, object> Serialize()
    {
        // Wraps the data under the class name, while Deserialize reads the keys from the inner
        // data dictionary it is given.
        var res = new Dictionary<string, object>() {
            { this.GetType().Name, Data.Serialize() }
        };

        return res;
    }

    public override void Deserialize(object jsonData)
    {
        editorData = new DisplayEffectActionData();
        editorData.Deserialize(jsonData);
    }
}
