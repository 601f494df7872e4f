/*
 * Steps through a list of board positions, one per OnEnter, and publishes the current, previous
 * and next positions as temporal data for later actions such as ReplaceTilesAction. InitData
 * copies editorData and shuffles the list when random is set, and InitComponent publishes the
 * whole list under boardPathKey. currentPositionIndex starts at -1, so the first entry selects
 * index 0. At the end of the list the index wraps to 0 when loop is set and reshuffles if random
 * is set; otherwise it becomes -1 and the (-1,-1) sentinel is published. The action finishes at
 * once on each entry.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using ObnoNex.Utils;

public class SelectBoardPieceAction : AbstractAction
{
    #region Constructors

    public SelectBoardPieceAction()
        : base() {
    }

    #endregion Constructors

    #region Editor Data
    [Serializable]
    public class SelectBoardPieceActionData : AbstractActionData
    {
        public bool loop;
        public bool random;

        /// <summary>
        /// Positions in selection order; when random is set this order is reshuffled at start and
        /// whenever the index returns to 0.
        /// </summary>
        public List<Vector2> positionsOnBoard;

        public SelectBoardPieceActionData(SelectBoardPieceActionData other)
            : base(other) {
            // Copying the list lets shuffles of the runtime data leave the order in editorData
            // unchanged.
            this.positionsOnBoard = other.positionsOnBoard != null ? new List<Vector2>(other.positionsOnBoard) : new List<Vector2>();
            this.loop = other.loop;
            this.random = other.random;
        }

        public SelectBoardPieceActionData()
            : base() {
            this.positionsOnBoard = new List<Vector2>();
            this.loop = false;
            this.random = false;
        }

        public override void InitFlags() {
            base.InitFlags();
            this.showInLevelEditor = true;
        }

        public override Dictionary<string, object> Serialize() {
            var dict = base.Serialize();
            dict.Add("loop", this.loop);
            dict.Add("random", this.random);
            List<ObnoNex.Utils.Vector2SerializeData> po = new List<ObnoNex.Utils.Vector2SerializeData>();
            foreach (var p in this.positionsOnBoard) {
                po.Add(new ObnoNex.Utils.Vector2SerializeData(p));
            }
            // An empty list is written as a single (0,0) entry, so saving and reloading an empty
            // list gives one position at (0,0).
            if (po.Count == 0) {
                po.Add(new ObnoNex.Utils.Vector2SerializeData(0f, 0f));
            }
            dict.Add("positionsOnBoard", po);
            
            return dict;
        }

        public override void Deserialize(object jsonData) {
            base.Deserialize(jsonData);
            Dictionary<string, object> jsonDict = (Dictionary<string, object>)jsonData;

            this.loop = StarWarsUtils.TryGetValue<bool>(jsonDict, "loop");
            this.random = StarWarsUtils.TryGetValue<bool>(jsonDict, "random");
            // Accepts either a non-empty array of x/y dictionaries, read as ints with 1 as the
            // default, or the List<Vector2SerializeData> that Serialize produces; entries are
            // appended to positionsOnBoard.
            var array = jsonDict["positionsOnBoard"] as object[];
            if (array != null && array.Length > 0) {
                Dictionary<string, object>[] po = (Dictionary<string, object>[])jsonDict["positionsOnBoard"];
                if (po != null) {
                    foreach (var p in po) {
                        int x = StarWarsUtils.TryGetValue<int>(p, "x", 1);
                        int y = StarWarsUtils.TryGetValue<int>(p, "y", 1);

                        this.positionsOnBoard.Add(new UnityEngine.Vector2(x, y));
                    }
                }
            } else {
                List<ObnoNex.Utils.Vector2SerializeData> po = (List<ObnoNex.Utils.Vector2SerializeData>)jsonDict["positionsOnBoard"];
                if (po != null) {
                    foreach (var p in po) {
                        this.positionsOnBoard.Add(new UnityEngine.Vector2(p.x, p.y));
                    }
                }
            }
        }
    }
    
    public SelectBoardPieceActionData editorData = new SelectBoardPieceActionData();

    protected SelectBoardPieceActionData Data { get { return (SelectBoardPieceActionData)this.data; } }
    #endregion Editor Data


    /// <summary>
    /// -1 means nothing is selected yet; GetNextIndex turns it into 0 on the first call.
    /// </summary>
    protected int currentPositionIndex = -1;
	
	#region Action Events


    public override void InitData() {
        this.data = new SelectBoardPieceActionData(this.editorData);

        this.GeneratePositionList();
    }

    public override void InitComponent() {
        base.InitComponent();

        SetTemporalData(boardPathKey, Data.positionsOnBoard);
    }

    public override void OnEnter() {
        base.OnEnter();
        
        this.SelectNext();
        this.RaiseOnFinishAction();
    }
	
	#endregion Action Events
    
    public override Dictionary<string, object> Serialize() {
        Dictionary<string, object> actionData = new Dictionary<string, object>();
        actionData.Add(this.GetType().Name, this.Data.Serialize());
        return actionData;
    }

    public override void Deserialize(object jsonData) {
        this.editorData = new SelectBoardPieceActionData();
        this.editorData.Deserialize(jsonData);
    }

    /// <summary>
    /// Any index outside the list, including -1, gives the (-1,-1) sentinel.
    /// </summary>
    private Vector2 GetBoardPieceInList(int index) {
        var p = new Vector2(-1, -1);
        if (this.Data.positionsOnBoard != null && this.Data.positionsOnBoard.Count > 0 && index >= 0 && index < this.Data.positionsOnBoard.Count) {
            p = this.Data.positionsOnBoard[index];
        }
        return p;
    }
    private void GeneratePositionList() {
        if (this.Data.random) {
            this.Data.positionsOnBoard.Shuffle();
        }
    }

    /// <summary>
    /// Example with 3 positions and loop off: entries select 0, 1, 2 with next 1, 2 and the
    /// sentinel; the fourth entry gets -1, sets previous to the last position, sets current to the
    /// sentinel and returns false. Reaching index 0 reshuffles, and that includes the very first
    /// selection.
    /// </summary>
    private bool SelectNext() {
        bool result = true;
        this.currentPositionIndex = GetNextIndex(this.currentPositionIndex);
        if (this.currentPositionIndex == 0) {
            this.GeneratePositionList();
        } else if (this.currentPositionIndex == -1) {
            result = false;
        }
        if (result) {
            // The old current position becomes the previous one before it is overwritten.
            object tempData = GetTemporalData(boardPieceKey);
            if (tempData != null) {
                var prevPiece = (Vector2)tempData;
                SetTemporalData(prevBoardPieceKey, prevPiece);
            }
            var currentPiece = GetBoardPieceInList(this.currentPositionIndex);
            SetTemporalData(boardPieceKey, currentPiece);
            // The next position follows the same wrap rule, so at the last index it is index 0
            // when looping and the sentinel otherwise.
            var nextPiece = GetBoardPieceInList(GetNextIndex(this.currentPositionIndex));
            SetTemporalData(nextBoardPieceKey, nextPiece);
        } else {
            var prevPiece = GetBoardPieceInList(this.Data.positionsOnBoard.Count - 1);
            SetTemporalData(prevBoardPieceKey, prevPiece);
            SetTemporalData(boardPieceKey, new Vector2(-1, -1)); 
        }

        return result;
    }

    private int GetNextIndex(int currentIndex) {
        currentIndex ++;
        // With an empty list the first call gives -1 without loop, or 0 with loop; in both cases
        // GetBoardPieceInList returns the sentinel.
        if (currentIndex >= this.Data.positionsOnBoard.Count) {
            if (this.Data.loop) {
                currentIndex = 0;
            } else {
                currentIndex = -1;
            }
        }
        return currentIndex;
    }
}
