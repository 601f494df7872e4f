/*
 * Base for character actions. A subclass builds a serializable AbstractActionData config in
 * InitData during InitComponent. The action then moves through OnEnter, OnUpdate and
 * RaiseOnFinishAction, and the executing flag tracks the run. Config data round-trips through
 * string-keyed dictionaries via Serialize and Deserialize, and TileSpawnInfo describes and matches
 * board tiles by type, color or family. Actions tied to the game-start event cannot execute until
 * Match3Logic.OnStartGame fires. State shared across the character is read and written through the
 * parent Character's Actions, keyed by strings such as those GetKeyString returns.
 */
using System;
using ObnoNex.Utils;
using ElmeNex.Core.Utils;
using UnityEngine;
using System.Collections.Generic;

public abstract class AbstractAction : MonoBehaviour
{
	/// <summary>
	/// Plain serializable settings of one action. Subclasses add their own fields and extend
	/// Serialize, Deserialize and the copy constructor to cover them.
	/// </summary>
	[Serializable]
	public class AbstractActionData
	{
		public string actionName = string.Empty;

        public float enterAfterDelay = 0;
		public bool destroyAfterExecute = false;

		public int executeAfterLoops = 0;
		public string executeOnKey = string.Empty;
		public BoardEvents executeOnEvent = BoardEvents.None;

		public string keyForManageData = string.Empty;
		/// <summary>
		/// When non-empty, RaiseOnFinishAction writes true under this key into the character's
		/// temporal data as the action finishes.
		/// </summary>
		public string keySettedOnFinish = string.Empty;

		/// <summary>
		/// Editor-side flags that are neither serialized nor copied by the copy constructor;
		/// InitFlags resets them and subclasses raise needAnimator.
		/// </summary>
		[HideInInspector] public bool showInLevelEditor = false;
		[HideInInspector] public bool needAnimator = false;

		/// <summary>
		/// Set only through SetAnimator and not carried over by the copy constructor.
		/// </summary>
		protected CharacterAnimator animtorController;

		protected bool isShowingInEditor = false;

        /// <summary>
        /// Copies the eight serialized settings; the editor flags, the animator reference and
        /// isShowingInEditor keep their defaults on the new instance.
        /// </summary>
        public AbstractActionData (AbstractActionData other)
		{
			this.actionName = other.actionName;
			this.enterAfterDelay = other.enterAfterDelay;
			this.destroyAfterExecute = other.destroyAfterExecute;
			this.executeAfterLoops = other.executeAfterLoops;
			this.executeOnKey = other.executeOnKey;
			this.executeOnEvent = other.executeOnEvent;
			this.keyForManageData = other.keyForManageData;
			this.keySettedOnFinish = other.keySettedOnFinish;
		}

		public AbstractActionData ()
        {
            actionName= string.Empty;
            enterAfterDelay= 0;
            destroyAfterExecute= false;
            executeAfterLoops= 0;
            executeOnKey= string.Empty;
            executeOnEvent= BoardEvents.None;
            keyForManageData= string.Empty;
            keySettedOnFinish = string.Empty;
        }

        /// <summary>
        /// Editor pick of a tile to spawn; a toSpawnColor of -1 turns into "no color filter" when
        /// passed to TileSpawnInfo(TileSpawnData).
        /// </summary>
        [Serializable]
        public class TileSpawnData
        {
            [TileTypeAttribute] public int toSpawnType = 0;
		    [ColorsAttribute] public int toSpawnColor = -1;
		}

        /// <summary>
        /// Filter that decides which board tiles count as a match, first by family, color or type,
        /// then narrowed by the exclude flags inside IsSameTile.
        /// </summary>
        [Serializable]
        public class TileSpawnInfo
        {
            [TileTypeAttribute] public int tileType = 0;
            public bool isByColor = false; 
            [ColorsAttribute] public int tileColor = 0;
            public bool excludeBlocked = true;
            public bool excludeEmpty = true;      
            public bool excludeTileTargets = true;
            public bool findTriggersIfColor = true;
            public bool isByFamily = false;
            [FamilyTypeAttribute] public string familyType = string.Empty;


            public TileSpawnInfo()
            {
            }

            /// <summary>
            /// Family filter without color: isByColor stays false, so any tile of the family
            /// matches before the piece filters run.
            /// </summary>
            public TileSpawnInfo(string _familyType,bool _excludeBlocked = false, 
                         bool _excludeEmpty = false, bool _excludeTileTargets = true)
            {
                isByFamily = true;
                familyType = _familyType;
                excludeBlocked = _excludeBlocked;
                excludeEmpty = _excludeEmpty;
                excludeTileTargets = _excludeTileTargets;
            }

            public TileSpawnInfo(string _familyType, bool _isByColor, int _tileColor,bool _excludeBlocked = false, 
                                 bool _excludeEmpty = false, bool _excludeTileTargets = true)
            {
                isByFamily = true;
                familyType = _familyType;
                isByColor = _isByColor;
                tileColor = _tileColor;
                excludeBlocked = _excludeBlocked;
                excludeEmpty = _excludeEmpty;
                excludeTileTargets = _excludeTileTargets;
            }

            /// <summary>
            /// With findTriggersIfColor defaulting to false here, a color filter built through this
            /// constructor also requires the tile type to equal tileType in IsSameTile.
            /// </summary>
            public TileSpawnInfo(int _tileType, bool _isByColor, int _tileColor, bool _excludeBlocked = true, 
                bool _excludeEmpty = true, bool _findTriggersIfColor = false, bool excludeTileTargets = true)
            {
                isByFamily = false;
                tileType = _tileType;
                isByColor = _isByColor;
                tileColor = _tileColor;
                excludeBlocked = _excludeBlocked;
                excludeEmpty = _excludeEmpty;
                findTriggersIfColor = _findTriggersIfColor;
                this.excludeTileTargets = excludeTileTargets;
            }

			public TileSpawnInfo(TileSpawnInfo other)
			{
				this.tileType = other.tileType;
				this.tileColor = other.tileColor;
				this.isByColor = other.isByColor;
				this.excludeBlocked = other.excludeBlocked;
				this.excludeEmpty = other.excludeEmpty;
				this.findTriggersIfColor = other.findTriggersIfColor;
				this.isByFamily = other.isByFamily;
				this.familyType = other.familyType;
				this.excludeTileTargets = other.excludeTileTargets;
			}

			/// <summary>
			/// Converts editor spawn data. Example: toSpawnColor -1 gives isByColor false, so
			/// matching falls back to tile type; toSpawnColor 3 gives a color filter on color 3.
			/// Family and exclude settings keep their field initializers.
			/// </summary>
			public TileSpawnInfo(TileSpawnData spawnData, bool _findTriggersIfColor = false)
			{
				tileType = spawnData.toSpawnType;
				tileColor = spawnData.toSpawnColor;
                isByColor = (tileColor != -1);
				findTriggersIfColor = _findTriggersIfColor;
			}

            /// <summary>
            /// Writes all nine fields under their own names, the same keys Deserialize and
            /// DeserializeToList read back.
            /// </summary>
            public Dictionary<string,object> Serialize()
            {
                Dictionary<string,object> dict = new Dictionary<string, object> ();
                dict ["tileType"] = tileType;
                dict ["isByColor"] = isByColor;
                dict ["tileColor"] = tileColor;
                dict ["excludeBlocked"] = excludeBlocked;
                dict ["excludeEmpty"] = excludeEmpty;
                dict ["findTriggersIfColor"] = findTriggersIfColor;
                dict ["isByFamily"] = isByFamily;
                dict ["familyType"] = familyType;
                dict ["excludeTileTargets"] = excludeTileTargets;

                return dict;
            }

            /// <summary>
            /// The argument must be a Dictionary&lt;string,object&gt;, or the cast throws. Missing
            /// keys take the fallbacks passed here, which are true for the three exclude flags and
            /// findTriggersIfColor.
            /// </summary>
            public void Deserialize(object jsonData)
            {
                Dictionary<string,object> dict = (Dictionary<string,object>)jsonData;
                tileType = dict.TryGetValue<int> ("tileType", 0);
                isByColor = dict.TryGetValue<bool> ("isByColor", false);
                tileColor = dict.TryGetValue<int> ("tileColor", 0);
                excludeBlocked = dict.TryGetValue<bool> ("excludeBlocked",true);
                excludeEmpty = dict.TryGetValue<bool> ("excludeEmpty",true);
                findTriggersIfColor = dict.TryGetValue<bool> ("findTriggersIfColor", true);
                isByFamily = dict.TryGetValue<bool> ("isByFamily", false);
                familyType = dict.TryGetValue<string> ("familyType", string.Empty);
                excludeTileTargets = dict.TryGetValue<bool> ("excludeTileTargets", true);
            }

            /// <summary>
            /// Decides in two stages. First an identity test picks the first applicable rule:
            /// family, then color, then plain type. A positive result is then narrowed by the piece
            /// filters. Example: isByColor true, tileColor 2 and findTriggersIfColor true match any
            /// colorable tile of color 2 whatever its type. With findTriggersIfColor false, the
            /// tile's type must also equal tileType. A null tile never matches.
            /// </summary>
            public bool IsSameTile(AbstractTile other)
            {
                bool isSameTile = false;
                if (other != null) 
                {
                    // A family filter with an empty familyType is ignored, and the color or type
                    // branches decide instead.
                    if(isByFamily && !string.IsNullOrEmpty(familyType))
                    {
                        // The candidate's family comes from the manager's tile type asset, looked
                        // up by the candidate's tileType field.
                        string tileFamily = Singleton<Match3Manager>.Instance.tileTypeAsset.GetTileFamily(other.tileType);

                        if(familyType.Equals(tileFamily))
                        {
                            if(isByColor)
                            {
                                if(other.canHaveColor && tileColor.Equals (other.tileColor))
                                {
                                    isSameTile = true;
                                }
                            }else
                            {
                                isSameTile = true;
                            }
                        }
                    }else if (isByColor) 
                    {
                        if (other.canHaveColor && tileColor.Equals (other.tileColor)) 
                        {
                            if (!findTriggersIfColor) 
                            {
                                if (other.GetTileType().Equals (tileType)) 
                                {
                                    isSameTile = true;
                                }
                            } 
                            else 
                            {
                                isSameTile = true;
                            }
                        }
                    } 
                    else if (other.GetTileType().Equals (tileType)) 
                    {
                        isSameTile = true;
                    }
                }

				// Piece filters only ever turn a match into a non-match; each one runs only while
				// the result is still true.
				if(isSameTile)
				{
					Match3BoardPiece auxPiece = other.BoardPiece as Match3BoardPiece;
					if (isSameTile) 
					{
						if (excludeBlocked) 
						{
							isSameTile = !auxPiece.IsBlocked;
						}
					}

                    if (isSameTile) 
					{
						if (excludeEmpty) 
						{
							isSameTile = !auxPiece.IsEmpty;
						}
					}

					// Tiles flagged cantBeTarget are dropped; a piece with no tile skips this
					// check and keeps the match.
					if(isSameTile  && excludeTileTargets)
					{
						if(auxPiece.Tile != null)
						{
							isSameTile = !auxPiece.Tile.cantBeTarget;
						}
					}
				}

                return isSameTile;
            }

		    /// <summary>
		    /// Appends to list without clearing it. It accepts two shapes under listFieldName: a
		    /// non-empty object[] whose elements are dictionaries, or a List&lt;TileSpawnInfo&gt;.
		    /// A missing key adds nothing.
		    /// </summary>
		    public static void DeserializeToList(Dictionary<string,object> myDict, string listFieldName, List<TileSpawnInfo> list)
		    {
				if(myDict.ContainsKey(listFieldName)) 
				{
					object[] aux = myDict[listFieldName] as object[];
					if(aux != null && aux.Length > 0)
					{
						Dictionary<string,object>[] array = (Dictionary<string,object>[])myDict[listFieldName];
						if(array != null)
						{
							foreach(Dictionary<string,object> data in array)
							{
                                // A missing tileType or tileColor reads as -1 here, and
                                // findTriggersIfColor and the exclude flags read as true.
                                int tileType = data.TryGetValue<int> ("tileType", -1);
                                bool isByColor = data.TryGetValue<bool> ("isByColor", false);
                                int tileColor = data.TryGetValue<int> ("tileColor", -1);
                                bool excludeBlocked = data.TryGetValue<bool> ("excludeBlocked",true);
                                bool excludeEmpty = data.TryGetValue<bool> ("excludeEmpty",true);
                                bool excludeTileTargets = data.TryGetValue<bool> ("excludeTileTargets", true);
                                bool findTriggersIfColor = data.TryGetValue<bool> ("findTriggersIfColor", true);
                                bool isByFamily = data.TryGetValue<bool> ("isByFamily", false);
                                string familyType = data.TryGetValue<string> ("familyType", string.Empty);

                                // Family entries go through the family constructor; other entries
                                // go through the type constructor with every flag passed on.
                                if(isByFamily)
                                {
                                    list.Add (new TileSpawnInfo(familyType,excludeBlocked,
                                                                excludeEmpty,excludeTileTargets));
                                }else
                                {
                                    list.Add (new TileSpawnInfo(tileType, isByColor, tileColor,
        																excludeBlocked,excludeEmpty,findTriggersIfColor,
        																excludeTileTargets));
                                }
							}
						}
					}else
					{
						// Empty arrays and non-array values land here. Only a List<TileSpawnInfo>
						// is used, and each of its entries is copied into a new instance.
						if (myDict [listFieldName] is List<TileSpawnInfo>) 
						{
							List<TileSpawnInfo> aux2 = (List<TileSpawnInfo>)myDict [listFieldName];
							if (aux2 != null) 
							{
								foreach (TileSpawnInfo data in aux2) 
								{
                                    if(data.isByFamily)
                                    {
                                        list.Add (new TileSpawnInfo(data.familyType, data.excludeBlocked,
                                                                    data.excludeEmpty, data.excludeTileTargets));
                                    }else
                                    {
    									list.Add (new TileSpawnInfo(data.tileType, data.isByColor, data.tileColor,
    																data.excludeBlocked,data.excludeEmpty,data.findTriggersIfColor,
                                                                    data.excludeTileTargets));
                                    }
								}
							}
						}
					}
				}
		    }
        }

		/// <summary>
		/// Overrides call base first and then raise the flags they need, as AnimationActionData
		/// does with needAnimator.
		/// </summary>
		public virtual void InitFlags()
		{
			showInLevelEditor = false;
			needAnimator = false;
		}

		public virtual void ShowingInEditor()
		{
			isShowingInEditor = true;
		}

		public virtual void SetAnimator(CharacterAnimator _animator)
		{
			animtorController = _animator;
		}
		#region Serialization Methods
		/// <summary>
		/// Keys match those Deserialize reads, and executeOnEvent is stored as its int value.
		/// Subclasses call this first and add their own keys to the returned dictionary.
		/// </summary>
		public virtual Dictionary<string,object> Serialize()
		{
			Dictionary<string,object> myDict = new Dictionary<string, object>();

			myDict.Add ("actionName", this.actionName);

			myDict.Add ("enterAfterDelay", this.enterAfterDelay);
			myDict.Add ("destroyAfterExecute", this.destroyAfterExecute);

			myDict.Add ("executeAfterLoops", this.executeAfterLoops);
			myDict.Add ("executeOnKey", this.executeOnKey);
			myDict.Add ("executeOnEvent", (int)this.executeOnEvent);
			myDict.Add ("keyForManageData", this.keyForManageData);
			myDict.Add ("keySettedOnFinish", this.keySettedOnFinish);

			return myDict;
		}

		/// <summary>
		/// Reads back what Serialize wrote; executeOnEvent is cast from its int. Missing keys give
		/// an empty string, 0, 0f or false.
		/// </summary>
		public virtual void Deserialize(object jsonData)
		{
			Dictionary<string,object> myDict = (Dictionary<string,object>)jsonData;

			actionName = myDict.TryGetValue ("actionName", string.Empty);

			this.enterAfterDelay = myDict.TryGetValue("enterAfterDelay", 0f);
			executeAfterLoops = myDict.TryGetValue("executeAfterLoops",0);
			executeOnKey = myDict.TryGetValue("executeOnKey",string.Empty);
			executeOnEvent = (BoardEvents)myDict.TryGetValue("executeOnEvent",0);

			destroyAfterExecute = myDict.TryGetValue("destroyAfterExecute",false);

			keyForManageData = myDict.TryGetValue("keyForManageData",string.Empty);
			keySettedOnFinish = myDict.TryGetValue("keySettedOnFinish",string.Empty);

		}

		/// <summary>
		/// Falls back to the runtime type name when actionName is null or empty.
		/// </summary>
		public virtual string GetName()
		{
			return string.IsNullOrEmpty(actionName)? GetType().ToString():actionName;
		}

		/// <summary>
		/// Never returns an empty list: with no vectors, one (0,0) entry is added. Reading that
		/// back with SerializeListToListVector2 therefore yields a single Vector2(0,0) rather than
		/// an empty list.
		/// </summary>
		protected List<Vector2SerializeData> ListVector2ToSerilizeList(List<Vector2> vectors)
		{
			List<Vector2SerializeData> serializedPos = new List<Vector2SerializeData> ();
			foreach(Vector2 pos in vectors)
			{
				serializedPos.Add (new Vector2SerializeData (pos));
			}

			if (serializedPos.Count == 0) 
			{
				serializedPos.Add (new Vector2SerializeData (0f, 0f));
			}
			return serializedPos;
		}

		/// <summary>
		/// Accepts either an object[] of dictionaries with integer x and y, or a
		/// List&lt;Vector2SerializeData&gt;. An empty object[] falls through to the list branch.
		/// Missing x or y reads as 1, so an empty dictionary becomes (1,1).
		/// </summary>
		protected List<Vector2> SerializeListToListVector2(object serializedVector2Dict)
		{
			List<Vector2> vect = new List<Vector2>();
			object[] aux = serializedVector2Dict as object[];
			if(aux != null && aux.Length > 0)
			{
				Dictionary<string,object>[] array = (Dictionary<string,object>[])serializedVector2Dict;
				if(array != null)
				{
					foreach(Dictionary<string,object> data in array)
					{
						int x = data.TryGetValue("x",1);
						int y = data.TryGetValue("y",1);
						vect.Add(new Vector2(x,y));
					}
				}
			}else
			{
				// A non-null value that is neither a non-empty object[] nor this list type makes
				// this cast throw.
				List<Vector2SerializeData> aux2 = (List<Vector2SerializeData>)serializedVector2Dict;
				if(aux2 != null)
				{
					foreach(Vector2SerializeData data in aux2)
					{
						vect.Add (new Vector2 (data.x, data.y));
					}
				}
			}
				
			return vect;
		}

		#endregion

		/// <summary>
		/// Symbolic names for shared board keys; GetKeyString turns each one into its string key.
		/// </summary>
		[Serializable]
		public enum ActionKey
		{
			currentBoardPiece,
			prevBoardPiece,
			nextBoardPiece,
			boardSize
		}

		/// <summary>
		/// Event that gates an action in InitComponent; only OnGameStarted gets a handler
		/// subscribed in this class.
		/// </summary>
		public enum BoardEvents
		{
			None,
			OnBoardInitiated,
			OnGameStarted,
			OnNewMove
		}
	}

	/// <summary>
	/// Runtime copy built by InitData. It is null until InitComponent runs, and GetName and
	/// RaiseOnFinishAction read it.
	/// </summary>
	[HideInInspector] public AbstractActionData data;

	/// <summary>
	/// Invoked by RaiseOnFinishAction once per finished run.
	/// </summary>
	public System.Action OnFinishAction;
	/// <summary>
	/// Invoked in InitComponent right after InitData, before the event gating is applied.
	/// </summary>
	public System.Action OnDataInitialized;

	public static Vector2 defaultVector = new Vector2(-1,-1);
	/// <summary>
	/// Keys for per-character temporal data; GetKeyString maps the four ActionKey values onto four
	/// of these.
	/// </summary>
	public static string boardPathKey 		= "boardPath";
	public static string prevBoardPieceKey 	= "prevBoardPiece";
	public static string boardPieceKey 		= "boardPiece";
	public static string nextBoardPieceKey 	= "nextBoardPiece";
	public static string sizeOnBoardKey 	= "sizeOnBoard";
	public static string changeStateKey 	= "changedState";

	private Character character;
	/// <summary>
	/// Searched for in this object and its parents and then cached; while none is found, the search
	/// repeats on every access.
	/// </summary>
	public Character Character
	{
		get
		{
			if(character == null)
			{
				character = gameObject.GetComponentInParent<Character> ();
			}
			return character;
		}
	}

    /// <summary>
    /// Private, so within this class only OnStartGame sets it back to true after InitComponent
    /// clears it.
    /// </summary>
    private bool canExecute = true;

    public bool CanExecute
    {
        get
        {
            return canExecute;
        }
    }

	/// <summary>
	/// Raised by OnEnter or ForcedStateEnter, and cleared by RaiseOnFinishAction or
	/// ForcedStateExit.
	/// </summary>
	protected bool executing = false;

    public bool IsExecuting
    {
		get
        {
            return executing;
        }
    }

    /// <summary>
    /// Lifecycle flag of the base component, distinct from AnimationAction's own private initiated
    /// field.
    /// </summary>
    private bool initiated = false;

    public bool IsInitiated
    {
        get
        {
            return initiated;
        }
    }

    /// <summary>
    /// InitData must build data before the OnDataInitialized listeners and the event check read it.
    /// Any event other than None clears canExecute. Only OnGameStarted subscribes a handler here to
    /// restore it; OnBoardInitiated and OnNewMove clear it with no handler in this class.
    /// </summary>
    public virtual void InitComponent()
    {
        InitData();
        if (OnDataInitialized != null)
		{
			OnDataInitialized.Invoke();
		}
        if (data.executeOnEvent != AbstractActionData.BoardEvents.None)
        {
            canExecute = false;
            switch (data.executeOnEvent)
            {
                case AbstractActionData.BoardEvents.OnBoardInitiated:
                break;
                case AbstractActionData.BoardEvents.OnGameStarted:
                Match3Logic.OnStartGame += OnStartGame;
                break;
            }
        }
        initiated = true;
    }

    /// <summary>
    /// Unity calls this on destruction, so the teardown also runs when DestroyComponent was never
    /// called directly.
    /// </summary>
    void OnDestroy()
    {
        DestroyComponent();
    }

    /// <summary>
    /// Unsubscribes the same handler InitComponent added, so the two switches must stay in step.
    /// Unity's null check on this skips the work once the object is already destroyed.
    /// </summary>
    public virtual void DestroyComponent()
    {
        initiated = false;
        if(this != null)
        {
            if (data != null && data.executeOnEvent != AbstractActionData.BoardEvents.None)
            {
                switch (data.executeOnEvent)
                {
                    case AbstractActionData.BoardEvents.OnBoardInitiated:
                    break;
                    case AbstractActionData.BoardEvents.OnGameStarted:
                    Match3Logic.OnStartGame -= OnStartGame;
                    break;
                }
            }
            Destroy(gameObject);
        }
    }

    public abstract void InitData();
    public abstract Dictionary<string,object> Serialize();
    public abstract void Deserialize(object jsonData);

	/// <summary>
	/// Marks the run as started; RaiseOnFinishAction does nothing unless executing is true.
	/// </summary>
	public virtual void OnEnter()
	{
		if(!executing)
		{
			executing = true;
		}
	}

	public virtual void OnUpdate()
	{

	}

	public virtual void OnExit()
	{
		
	}

	/// <summary>
	/// Reads data, so it needs InitComponent to have built it first.
	/// </summary>
	public virtual string GetName()
	{
		return string.IsNullOrEmpty(data.actionName)? GetType().ToString():data.actionName;
	}

	public virtual void ForcedStateExit()
	{
		executing = false;
	}

	public virtual void ForcedStateEnter()
	{
		executing = true;
	}

	/// <summary>
	/// Clearing executing first makes repeated calls no-ops, so OnFinishAction fires once per run.
	/// The finish key is written before the listeners run, so they can already read it.
	/// </summary>
	public virtual void RaiseOnFinishAction()
	{
		if(executing)
		{
			executing = false;
			if(!string.IsNullOrEmpty(data.keySettedOnFinish))
			{
				SetTemporalData (data.keySettedOnFinish, true);
			}

			if(OnFinishAction != null)
			{
				OnFinishAction.Invoke();
			}
		}
	}

    bool hasPendingAction = false;
    /// <summary>
    /// Locks the manager's lose condition only on a change from false to true, and unlocks only on
    /// a change from true to false. Repeated calls with the same value therefore never unbalance
    /// Lock and Unlock.
    /// </summary>
    protected void SetPendingAction(bool pending)
    {
        if (pending && !hasPendingAction)
        {
            hasPendingAction = pending;
            Singleton<Match3Manager>.Instance.LoseCondition.Lock(this);
        }
        else if (!pending && hasPendingAction)
        {
            hasPendingAction = pending;
            Singleton<Match3Manager>.Instance.LoseCondition.Unlock(this);
        }
    }
    	
	/// <summary>
	/// Handler for Match3Logic.OnStartGame; the level argument is ignored.
	/// </summary>
	void OnStartGame(int level)
	{
        canExecute = true;
    }

	#region Temporal Data Management
	/// <summary>
	/// Temporal data lives on the parent Character's Actions, so every action on the character
	/// shares the same keys.
	/// </summary>
	protected void SetTemporalData(string key, object value)
	{
		Character.Actions.SetTemporalData (key, value);
	}

	protected object GetTemporalData(string key)
	{
		return Character.Actions.GetTemporalData (key);
	}

	protected T GetTemporalData<T>(string key,T value)
	{
		return Character.Actions.GetTemporalData<T>(key, value);
	}

	/// <summary>
	/// Maps each ActionKey to its string key; a value outside the enum gives an empty string.
	/// </summary>
	public static string GetKeyString(AbstractActionData.ActionKey key)
	{
		string keyString = string.Empty;
		switch(key)
		{
			case AbstractActionData.ActionKey.currentBoardPiece:
			keyString = boardPieceKey;
			break;
			case AbstractActionData.ActionKey.prevBoardPiece:
			keyString = prevBoardPieceKey;
			break;
			case AbstractActionData.ActionKey.nextBoardPiece:
			keyString = nextBoardPieceKey;
			break;
			case AbstractActionData.ActionKey.boardSize:
			keyString = sizeOnBoardKey;
			break;	
		}
		return keyString;
	}
	#endregion
}
