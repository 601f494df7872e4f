/*
 * Publishes an area size under sizeOnBoardKey for later actions such as ReplaceTilesAction, taking
 * the full board dimensions, the character's size or a fixed xSize by ySize. The action waits for
 * the board to be shown. InitComponent subscribes to Match3Logic.OnShowBoard, whose handler sets
 * boardInitied. Each OnUpdate checks that flag and, once it is set, writes the size and finishes.
 * DestroyComponent unsubscribes so the event stops calling into this action.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using ObnoNex.Utils;
using ElmeNex.Core.Utils;

public class SelectSizeOnBoardAction : AbstractAction
{
    #region Constructors

    public SelectSizeOnBoardAction()
        : base() {
    }

    #endregion Constructors

    #region Editor Data
    [Serializable]
    public class SelectSizeOnBoardActionData : AbstractActionData
    {
        public enum SelectTypes {
            BoardSize,
            CharacterSize,
            SpecificSize
        }

        /// <summary>
        /// Picks the size source; the serialized int follows declaration order: 0 BoardSize, 1
        /// CharacterSize, 2 SpecificSize.
        /// </summary>
        public SelectTypes type = SelectTypes.BoardSize;

        /// <summary>
        /// Read only for SpecificSize; 0 by 0 is accepted and stored as an empty size.
        /// </summary>
        public int xSize = 0;
        public int ySize = 0;

        public SelectSizeOnBoardActionData(SelectSizeOnBoardActionData other)
            : base(other) {
            this.type = other.type;
            this.xSize = other.xSize;
            this.ySize = other.ySize;
        }

        public SelectSizeOnBoardActionData()
            : base() {
            this.type = SelectTypes.BoardSize;
            this.xSize = 0;
            this.ySize = 0;
        }

        public override Dictionary<string, object> Serialize() {
            var dict = base.Serialize();
            dict.Add("type", (int)this.type);
            dict.Add("xSize", this.xSize);
            dict.Add("ySize", this.ySize);

            return dict;
        }

        public override void Deserialize(object jsonData) {
            base.Deserialize(jsonData);
            Dictionary<string, object> jsonDict = (Dictionary<string, object>)jsonData;

            this.type = (SelectTypes)StarWarsUtils.TryGetValue<int>(jsonDict, "type");
            this.xSize = StarWarsUtils.TryGetValue<int>(jsonDict, "xSize");
            this.ySize = StarWarsUtils.TryGetValue<int>(jsonDict, "ySize");
        }
    }
    
    public SelectSizeOnBoardActionData editorData = new SelectSizeOnBoardActionData();

    protected SelectSizeOnBoardActionData Data { get { return (SelectSizeOnBoardActionData)this.data; } }
    #endregion Editor Data


    /// <summary>
    /// Set by the show-board handler and never reset here, so once the board has been shown, any
    /// later entry finishes on its first update.
    /// </summary>
    private bool boardInitied = false;
	#region Action Events

    public override void InitData() {
        this.data = new SelectSizeOnBoardActionData(this.editorData);
    }

    public override void InitComponent() {
        base.InitComponent();

        Match3Logic.OnShowBoard += Match3Logic_OnShowBoard;
    }

    public override void DestroyComponent() {
        base.DestroyComponent();

        Match3Logic.OnShowBoard -= Match3Logic_OnShowBoard;
    }

    /// <summary>
    /// Nothing happens on entry; finishing waits for OnUpdate to see the board shown.
    /// </summary>
    public override void OnEnter() {
        base.OnEnter();

    }

    public override void OnUpdate() {
        base.OnUpdate();
        if (boardInitied) {
            this.SetSizeOnTemporalData();
            this.RaiseOnFinishAction();
        }
    }

    private void Match3Logic_OnShowBoard(float arg1, float arg2) {
        boardInitied = true;
    }

    private void SetSizeOnTemporalData() {
        // The 1x1 default stays only if type holds a value outside the three cases, such as an
        // out-of-range int from the data.
        UnityEngine.Vector2 size = new UnityEngine.Vector2(1, 1);
        switch (this.Data.type) {
            case SelectSizeOnBoardActionData.SelectTypes.BoardSize:
                BoardData board = Singleton<Match3Manager>.Instance.boardData;
                // Columns map to x and rows to y, so a board with 9 columns and 7 rows gives
                // (9,7).
                size = new UnityEngine.Vector2(board.numColumns, board.numRows);
                break;

            case SelectSizeOnBoardActionData.SelectTypes.CharacterSize:
                size = this.Character.Animator.sizeOnBoard;
                break;

            case SelectSizeOnBoardActionData.SelectTypes.SpecificSize:
                size = new UnityEngine.Vector2(this.Data.xSize, this.Data.ySize);
                break;
        }

        SetTemporalData(sizeOnBoardKey, size);
    }
    #endregion Action Events

    public override Dictionary<string, object> Serialize() {
        Dictionary<string, object> actionData = new Dictionary<string, object>();
        actionData.Add(this.GetType().Name, this.Data.Serialize());
        return actionData;
    }

    public override void Deserialize(object jsonData) {
        this.editorData = new SelectSizeOnBoardActionData();
        this.editorData.Deserialize(jsonData);
    }
}
