using System;
using System.Collections;
using System.Collections.Generic;
using ElmeNex.Core.Utils;
using ElmeNex.StatesMachine;
using ObnoNex.Game.Match3Engine.LevelLoader;
using UnityEngine;

/// <summary>
/// The game's state machine and the engine loop of a level.
/// States: loading (the loader builds the level, the first board is set up) -> show board ->
/// playing (moves, cascades, stable board, win and lose checks) <-> paused; a win goes to free fall
/// (the remaining moves become special tiles that go off) and then hide board; a reached lose
/// condition waits for the lose actions (extra moves may solve it) and ends in lost.
/// Every frame while the game runs: gravity and refills, then lines made by tiles at rest are
/// destroyed (each wave of a move multiplies the score), then the board is checked for stability.
/// A stable board runs the prioritized stable-board handlers one after the other, then raises
/// OnStableBoard and, while playing, checks the win and lose conditions and the moves left.
/// </summary>
public class Match3Logic : MonoBehaviour
{
	#region Events
	public static event Action OnLevelPreLoaded;
	public static event Action OnLevelLoaded;
	/// <summary>
	/// (delay, duration) of the board appearing.
	/// </summary>
	public static event Action<float, float> OnShowBoard;
	/// <summary>
	/// (delay, duration) of the board disappearing.
	/// </summary>
	public static event Action<float, float> OnHideBoard;
	public static event Action OnShowObjectivePanel;
	/// <summary>
	/// The board with that index starts being played.
	/// </summary>
	public static event Action<int> OnStartGame;
	public static event Action OnStableBoard;
	public static event Action OnWinGameInmediate;
	public static event Action OnWinGame;
	public static event Action OnLoseConditionReached;
	public static event Action OnLoseConditionReachedSolved;
	public static event Action OnLoseGameInmediate;
	public static event Action OnLoseGame;
	public static event Action OnFreeFall;
	public static event Action OnFreeFallFinished;
	/// <summary>
	/// The board being played is over (won, lost or left for the next one).
	/// </summary>
	public static event Action OnEndBoard;
	#endregion

	#region States
	[Serializable]
	public class Match3LogicState : FSM.FSMState
	{
		protected Match3Logic logic;

		public override void Init()
		{
			base.Init();
			logic = owner as Match3Logic;
		}
	}

	[Serializable]
	public class LoadingGameState : Match3LogicState
	{
		public override void Enter(Hashtable _parameters)
		{
			base.Enter(_parameters);
			logic.StartCoroutine(logic.LoadLevelRoutine());
		}
	}

	[Serializable]
	public class ShowBoardGameState : Match3LogicState
	{
		public override void Enter(Hashtable _parameters)
		{
			base.Enter(_parameters);
			logic.StartCoroutine(logic.ShowBoardRoutine());
		}
	}

	[Serializable]
	public class PlayingGameState : Match3LogicState
	{
		public override void Enter(Hashtable _parameters)
		{
			base.Enter(_parameters);
			logic.ResumePlaying();
		}

		public override void Exit(FSM.FSMState _nextState)
		{
			base.Exit(_nextState);
			logic.SetInputAllowed(false);
		}
	}

	[Serializable]
	public class PauseGameState : Match3LogicState
	{
		public override void Enter(Hashtable _parameters)
		{
			base.Enter(_parameters);
			logic.SetInputAllowed(false);
			if (Match3Manager.IsInstanceValid && Match3Manager.Instance.hintsController != null)
			{
				Match3Manager.Instance.hintsController.StopHintTiles(this, true);
			}
		}

		public override void Exit(FSM.FSMState _nextState)
		{
			base.Exit(_nextState);
			if (Match3Manager.IsInstanceValid && Match3Manager.Instance.hintsController != null)
			{
				Match3Manager.Instance.hintsController.ShowHint(this, true);
			}
			logic.RequestStableCheck();
		}
	}

	[Serializable]
	public class LoseConditionReachedGameState : Match3LogicState
	{
		public override void Enter(Hashtable _parameters)
		{
			base.Enter(_parameters);
			logic.SetInputAllowed(false);
			logic.StartCoroutine(logic.LoseConditionReachedRoutine());
		}

		/// <summary>
		/// Moves added meanwhile (bought, given) solve the condition.
		/// </summary>
		public override void Update()
		{
			base.Update();
			LoseMoves loseCondition = Match3Manager.IsInstanceValid ? Match3Manager.Instance.LoseCondition : null;
			if (loseCondition != null && !loseCondition.CheckLoseCondition())
			{
				logic.HandleLoseConditionSolved();
			}
		}
	}

	[Serializable]
	public class LostGameState : Match3LogicState
	{
		public override void Enter(Hashtable _parameters)
		{
			base.Enter(_parameters);
			logic.SetInputAllowed(false);
		}
	}

	[Serializable]
	public class FreeFallGameState : Match3LogicState
	{
		public override void Enter(Hashtable _parameters)
		{
			base.Enter(_parameters);
			logic.SetInputAllowed(false);
			logic.StartCoroutine(logic.FreeFallRoutine());
		}
	}

	[Serializable]
	public class HideBoardGameState : Match3LogicState
	{
		public const string TIME_TO_WAIT = "timeToWait";
		public const string TIME_TO_SHOW = "timeToShow";

		public override void Enter(Hashtable _parameters)
		{
			base.Enter(_parameters);
			logic.SetInputAllowed(false);
			float timeToWait = _parameters != null && _parameters.ContainsKey(TIME_TO_WAIT) ? (float)_parameters[TIME_TO_WAIT] : 0f;
			float timeToShow = _parameters != null && _parameters.ContainsKey(TIME_TO_SHOW) ? (float)_parameters[TIME_TO_SHOW] : 1f;
			logic.StartCoroutine(logic.HideBoardRoutine(timeToWait, timeToShow));
		}
	}
	#endregion

	#region Fields
	[Header("FSM")]
	public FSM fsm;
	public LoadingGameState loadingGameState = new LoadingGameState();
	public ShowBoardGameState showBoardGameState = new ShowBoardGameState();
	public PlayingGameState playingGameState = new PlayingGameState();
	public PauseGameState pauseGameState = new PauseGameState();
	public LoseConditionReachedGameState loseConditionReachedGameState = new LoseConditionReachedGameState();
	public LostGameState lostGameState = new LostGameState();
	public FreeFallGameState freeFallGameState = new FreeFallGameState();
	public HideBoardGameState hideBoardGameState = new HideBoardGameState();

	[Header("Level")]
	/// <summary>
	/// Loads the level when the scene starts.
	/// </summary>
	public bool autoStart = true;
	public List<GameObject> multiLevels = new List<GameObject>();
	public int currentBoardIndex = 0;

	[HideInInspector]
	public MatchesFinder matchesFinder = new MatchesFinder();

	[HideInInspector]
	public bool isMatch3EngineInitialized;
	[HideInInspector]
	public bool isMatch3EngineGameStarted;

	protected readonly BoardGravityDriver gravityDriver = new BoardGravityDriver();
	#endregion

	#region Runtime data
	private int unstableLock;
	private bool isBoardStable;
	private bool stableHandled;
	private bool isRunningStableChain;
	private bool stableCheckRequested;
	private bool winConditionReached;
	private bool isBoardOver;
	private bool isLevelLoading;
	private bool hasPlayerMoves = true;
	private int wavesSinceMove;
	/// <summary>
	/// Frame of the last change that made the board unstable, and of the last gravity step: the
	/// board can only be settled once gravity has run after the last change.
	/// </summary>
	private int unstableFrame = -1;
	private int gravityFrame = -1;

	private class PriorizedStableBoardEntry
	{
		public EventPriority priority;
		public Action<Action> handler;
		public int sequence;
	}

	private readonly List<PriorizedStableBoardEntry> priorizedStableBoard = new List<PriorizedStableBoardEntry>();
	private int priorizedSequence;
	#endregion

	#region Properties
	/// <summary>
	/// True while nothing moves, falls, matches or waits on the board. Anyone may set it false to
	/// have it checked again.
	/// </summary>
	public bool IsBoardStable
	{
		get { return isBoardStable; }
		set
		{
			if (!value)
			{
				isBoardStable = false;
				stableHandled = false;
				unstableFrame = Time.frameCount;
				SetInputAllowed(false);
			}
			else
			{
				RequestStableCheck();
			}
		}
	}

	/// <summary>
	/// While above zero the board is never stable: raise it around work that must finish first.
	/// </summary>
	public int UnstableLock
	{
		get { return unstableLock; }
		set
		{
			unstableLock = Mathf.Max(0, value);
			if (unstableLock > 0)
			{
				IsBoardStable = false;
			}
			else
			{
				RequestStableCheck();
			}
		}
	}

	public Board ActiveBoard
	{
		get { return Match3Manager.IsInstanceValid ? Match3Manager.Instance.ActiveBoard : null; }
	}

	public BoardData BoardData
	{
		get { return Match3Manager.IsInstanceValid ? Match3Manager.Instance.boardData : null; }
	}

	public bool IsPlaying
	{
		get { return fsm != null && fsm.GetCurrentState() == playingGameState; }
	}
	#endregion

	#region MonoBehaviour
	protected virtual void Awake()
	{
		if (fsm == null)
		{
			fsm = FSM.CreateFSM(this);
			fsm.fsmName = "Match3Logic FSM";
		}
		fsm.AddFSMState(new FSM.FSMState[]
		{
			loadingGameState, showBoardGameState, playingGameState, pauseGameState,
			loseConditionReachedGameState, lostGameState, freeFallGameState, hideBoardGameState
		});
		AbstractWinCondition.OnWinConditionReached += HandleOnWinConditionReached;
	}

	protected virtual void Start()
	{
		if (autoStart)
		{
			StartLevel();
		}
	}

	protected virtual void OnDestroy()
	{
		AbstractWinCondition.OnWinConditionReached -= HandleOnWinConditionReached;
		Match3TurnDirector.ClearDestroyedTiles();
	}

	protected virtual void Update()
	{
		if (!isMatch3EngineGameStarted || isBoardOver)
		{
			return;
		}

		Board board = ActiveBoard;
		if (board == null || board.boardData == null)
		{
			return;
		}

		gravityDriver.Step(board.boardData, board.boardRenderer);
		gravityFrame = Time.frameCount;
		if (gravityDriver.ChangedInLastStep)
		{
			// Something moved or arrived this frame: the board can settle on a later one.
			IsBoardStable = false;
		}
		ResolveMatches();
		DoStableCheck();
	}

	protected virtual void LateUpdate()
	{
		if (stableCheckRequested && isMatch3EngineGameStarted && !isBoardOver)
		{
			DoStableCheck();
		}
	}
	#endregion

	#region Level flow
	/// <summary>
	/// Loads the level and starts it.
	/// </summary>
	public void StartLevel()
	{
		if (isLevelLoading || isMatch3EngineInitialized)
		{
			return;
		}
		ChangeState(loadingGameState, null);
	}

	protected internal IEnumerator LoadLevelRoutine()
	{
		isLevelLoading = true;
		Match3TurnDirector.ClearDestroyedTiles();
		if (OnLevelPreLoaded != null)
		{
			OnLevelPreLoaded();
		}

		AbstractMatch3Loader loader = FindObjectOfType<AbstractMatch3Loader>();
		if (loader != null)
		{
			yield return StartCoroutine(loader.LoadLevel());
		}

		// The level's objects get their Start (and subscribe to the board events) before the board
		// is built.
		yield return null;

		CollectBoards();
		if (multiLevels.Count == 0)
		{
			Debug.LogError("[Match3Logic] The level has no board");
			isLevelLoading = false;
			yield break;
		}

		SetupBoard(0);
		isMatch3EngineInitialized = true;
		isLevelLoading = false;
		HandleLevelLoaded();
		if (OnLevelLoaded != null)
		{
			OnLevelLoaded();
		}

		ChangeState(showBoardGameState, null);
	}

	/// <summary>
	/// Boards not given by a loader are taken from the level object in the scene.
	/// </summary>
	private void CollectBoards()
	{
		multiLevels.RemoveAll(level => level == null);
		if (multiLevels.Count > 0)
		{
			return;
		}
		MultiBoardLevel level = FindObjectOfType<MultiBoardLevel>();
		Board[] boards = level != null ? level.Boards : FindObjectsOfType<Board>();
		foreach (Board board in boards)
		{
			if (board != null && !multiLevels.Contains(board.gameObject))
			{
				multiLevels.Add(board.gameObject);
			}
		}
	}

	/// <summary>
	/// Makes the board at that index the one played and builds it.
	/// </summary>
	protected void SetupBoard(int index)
	{
		currentBoardIndex = index;
		GameObject boardGO = multiLevels[index];
		Board board = boardGO.GetComponent<Board>();
		if (board == null)
		{
			board = boardGO.AddComponent<Board>();
		}
		board.levelPosition = index;

		Match3Manager.Instance.SetActiveBoard(board);
		winConditionReached = false;
		isBoardOver = false;
		isBoardStable = false;
		stableHandled = false;
		hasPlayerMoves = true;

		board.InitComponent();
		if (board.winCondition != null)
		{
			board.winCondition.InitComponent();
			board.winCondition.InitGoalInfo();
		}
		if (board.loseCondition != null)
		{
			board.loseCondition.InitComponent();
		}
		board.InitControllers();
	}

	/// <summary>
	/// Game specific work once the level is loaded.
	/// </summary>
	protected virtual void HandleLevelLoaded()
	{
	}

	protected internal IEnumerator ShowBoardRoutine()
	{
		Match3Configuration configuration = Match3Manager.Instance.configuration ?? new Match3Configuration();
		float delay = configuration.showBoardDelay;
		float duration = configuration.showBoardDuration;

		if (OnShowBoard != null)
		{
			OnShowBoard(delay, duration);
		}
		Board board = ActiveBoard;
		if (board != null && board.boardRenderer != null)
		{
			board.boardRenderer.HasToWaitToDoAppearEffect = false;
		}

		if (delay + duration > 0f)
		{
			yield return new WaitForSeconds(delay + duration);
		}

		yield return StartCoroutine(BeforeStartGame());
		StartGame();
	}

	/// <summary>
	/// Runs after the board has shown and before it is played.
	/// </summary>
	protected virtual IEnumerator BeforeStartGame()
	{
		if (currentBoardIndex == 0 && OnShowObjectivePanel != null)
		{
			OnShowObjectivePanel();
		}
		yield break;
	}

	private void StartGame()
	{
		isMatch3EngineGameStarted = true;
		if (OnStartGame != null)
		{
			OnStartGame(currentBoardIndex);
		}
		ChangeState(playingGameState, null);
		RequestStableCheck();
	}

	protected internal IEnumerator HideBoardRoutine(float timeToWait, float timeToShow)
	{
		if (OnHideBoard != null)
		{
			OnHideBoard(timeToWait, timeToShow);
		}
		if (timeToWait + timeToShow > 0f)
		{
			yield return new WaitForSeconds(timeToWait + timeToShow);
		}
	}

	/// <summary>
	/// The board is won and another board follows: this one hides and the next one is played.
	/// </summary>
	private IEnumerator NextBoardRoutine()
	{
		isBoardOver = true;
		SetInputAllowed(false);
		if (OnEndBoard != null)
		{
			OnEndBoard();
		}
		Match3Manager.Instance.match3TurnDirector.ClearTurns();

		Match3Configuration configuration = Match3Manager.Instance.configuration ?? new Match3Configuration();
		yield return StartCoroutine(HideBoardRoutine(configuration.hideBoardDelay, configuration.hideBoardDuration));

		SetupBoard(currentBoardIndex + 1);
		ChangeState(showBoardGameState, null);
	}
	#endregion

	#region State changes
	protected void ChangeState(FSM.FSMState state, Hashtable parameters)
	{
		fsm.ChangeState(state, parameters);
	}

	public void ChangeStateToGamePausedMatch3(Hashtable parameters)
	{
		if (fsm.GetCurrentState() != pauseGameState)
		{
			ChangeState(pauseGameState, parameters);
		}
	}

	public virtual void ChangeStateToFreeFall(Hashtable parameters)
	{
		ChangeState(freeFallGameState, parameters);
	}

	public void ChangeStateToHideBoard(float timeToWait, float timeToShow)
	{
		Hashtable parameters = new Hashtable();
		parameters[HideBoardGameState.TIME_TO_WAIT] = timeToWait;
		parameters[HideBoardGameState.TIME_TO_SHOW] = timeToShow;
		ChangeState(hideBoardGameState, parameters);
	}
	#endregion

	#region Moves
	/// <summary>
	/// The player may switch tiles now: playing, stable board, nothing switching or shuffling.
	/// </summary>
	public bool CanPlayerMove()
	{
		if (!isMatch3EngineGameStarted || isBoardOver || !IsPlaying || !isBoardStable || isRunningStableChain || !stableHandled)
		{
			return false;
		}
		Match3Manager manager = Match3Manager.Instance;
		if (manager.boardAnimations != null && manager.boardAnimations.IsSwitching)
		{
			return false;
		}
		return manager.boardShuffleController == null || !manager.boardShuffleController.IsBoardReshuffling;
	}

	/// <summary>
	/// A switch of the player stands: the move is counted and resolved.
	/// </summary>
	public void HandleNewMove(AbstractTile tile, AbstractTile otherTile)
	{
		IsBoardStable = false;
		wavesSinceMove = 0;
		if (Match3Manager.Instance.scoreSystem != null)
		{
			Match3Manager.Instance.scoreSystem.Multiplier = 1;
		}

		Match3TurnDirector.RaiseNewMove(tile, otherTile);

		if (tile.isTrigger && otherTile.isTrigger)
		{
			TriggersCombinedController combined = Match3Manager.Instance.triggersCombinedController;
			combined.PrepareCombinedTriggerTiles(tile, otherTile);
			combined.StartDestroyForTriggerTiles(tile, otherTile);
		}
		else if (tile is ColorBombTile || otherTile is ColorBombTile)
		{
			AbstractTile colorBomb = tile is ColorBombTile ? tile : otherTile;
			AbstractTile partner = colorBomb == tile ? otherTile : tile;
			colorBomb.wasTappedFirst = true;
			colorBomb.theOtherTileSwitched = partner;
			colorBomb.Destroy();
		}
		else
		{
			ResolveMatches(tile, otherTile);
		}
		RequestStableCheck();
	}
	#endregion

	#region Matches
	/// <summary>
	/// Destroys the lines made by tiles at rest; the given tiles are preferred as the origin of their
	/// groups. Each wave of a move counts its tiles with one more multiplier than the wave before.
	/// </summary>
	public bool ResolveMatches(params AbstractTile[] preferredOrigins)
	{
		BoardData data = BoardData;
		if (data == null || !isMatch3EngineGameStarted)
		{
			return false;
		}

		List<MatchGroup> groups = matchesFinder.FindMatches(data, false, preferredOrigins);
		if (groups.Count == 0)
		{
			return false;
		}

		IsBoardStable = false;
		ScoreSystem scoreSystem = Match3Manager.Instance.scoreSystem;
		if (scoreSystem != null)
		{
			scoreSystem.Multiplier = wavesSinceMove + 1;
		}
		wavesSinceMove++;
		// Every wave after the move's own is a combo: the second wave plays the first combo sound.
		if (wavesSinceMove > 1 && Match3Manager.Instance.audioLibrary != null)
		{
			Match3Manager.Instance.audioLibrary.ReproduceComboClip(wavesSinceMove - 1);
		}
		matchesFinder.MarkMatches(groups);

		foreach (MatchGroup group in groups)
		{
			foreach (AbstractTile tile in group.tiles)
			{
				if (tile != null && !tile.isDestroying)
				{
					tile.Destroy();
					// A tile that refused the hit stays on the board, out of the match.
					if (tile != null && !tile.isDestroying && !tile.isBroken)
					{
						tile.IsMatched = false;
					}
				}
			}
		}

		return true;
	}

	/// <summary>
	/// A tile left the board destroyed: its points are counted (with the multiplier of its wave)
	/// when its destruction gives points.
	/// </summary>
	public virtual void HandleTileDestroyed(AbstractTile tile)
	{
		IsBoardStable = false;
		matchesFinder.lastFoundMatches.Remove(tile);
		ScoreSystem scoreSystem = Match3Manager.IsInstanceValid ? Match3Manager.Instance.scoreSystem : null;
		if (scoreSystem != null && isMatch3EngineGameStarted && tile.DestroyGivesPoints)
		{
			scoreSystem.AddPoints(tile.numPoints, true);
		}
	}
	#endregion

	#region Stable board
	/// <summary>
	/// Asks for the board to be checked (at the end of the frame, after gravity).
	/// </summary>
	public void TryCheckStableBoard()
	{
		RequestStableCheck();
	}

	protected void RequestStableCheck()
	{
		stableCheckRequested = true;
	}

	/// <summary>
	/// Registers a stable-board handler; handlers run in priority order and each must call the
	/// callback it is given when done.
	/// </summary>
	public void AddToPriorizedStableBoard(EventPriority priority, Action<Action> handler)
	{
		if (handler == null)
		{
			return;
		}
		priorizedStableBoard.Add(new PriorizedStableBoardEntry
		{
			priority = priority ?? new EventPriority(),
			handler = handler,
			sequence = priorizedSequence++
		});
	}

	public void RemoveFromPriorizedStableBoard(Action<Action> handler)
	{
		priorizedStableBoard.RemoveAll(entry => entry.handler == handler);
	}

	/// <summary>
	/// True when nothing on the board is moving, matched, switching, waiting or locked.
	/// </summary>
	public bool IsBoardSettled()
	{
		if (!isMatch3EngineGameStarted || unstableLock > 0 || gravityFrame <= unstableFrame)
		{
			return false;
		}
		Match3Manager manager = Match3Manager.Instance;
		if (manager.match3TurnDirector != null && manager.match3TurnDirector.HasPendingTurns)
		{
			return false;
		}
		if (manager.boardAnimations != null && manager.boardAnimations.IsSwitching)
		{
			return false;
		}
		if (manager.boardShuffleController != null && manager.boardShuffleController.IsBoardReshuffling)
		{
			return false;
		}
		if (gravityDriver.HasActiveGravity)
		{
			return false;
		}

		BoardData data = BoardData;
		if (data == null)
		{
			return false;
		}
		for (int row = 0; row < data.numRows; row++)
		{
			for (int col = 0; col < data.numColumns; col++)
			{
				AbstractBoardPiece piece = data[row, col];
				if (piece == null)
				{
					continue;
				}
				Match3BoardPiece m3Piece = piece as Match3BoardPiece;
				if (m3Piece != null && m3Piece.IsReserved)
				{
					return false;
				}
				AbstractTile tile = piece.Tile;
				if (tile == null)
				{
					continue;
				}
				if (tile.IsMoving || tile.isTileSwitching || tile.isDestroying || tile.IsMatched
					|| (tile.gravity != null && tile.gravity.hasActiveGravity))
				{
					return false;
				}
			}
		}
		return true;
	}

	private void DoStableCheck()
	{
		stableCheckRequested = false;
		if (!isMatch3EngineGameStarted || isBoardOver || isRunningStableChain)
		{
			return;
		}
		if (!IsBoardSettled())
		{
			if (isBoardStable)
			{
				IsBoardStable = false;
			}
			return;
		}
		if (ResolveMatches())
		{
			return;
		}
		if (isBoardStable && stableHandled)
		{
			return;
		}

		isBoardStable = true;
		StartCoroutine(RunStableBoardChain());
	}

	/// <summary>
	/// Runs the prioritized handlers one after the other. A handler that unsettles the board (it
	/// moves tiles) stops the chain: it runs again on the next stable board.
	/// </summary>
	private IEnumerator RunStableBoardChain()
	{
		isRunningStableChain = true;

		List<PriorizedStableBoardEntry> entries = new List<PriorizedStableBoardEntry>(priorizedStableBoard);
		entries.Sort((a, b) =>
		{
			int result = a.priority.CompareTo(b.priority);
			return result != 0 ? result : a.sequence.CompareTo(b.sequence);
		});

		foreach (PriorizedStableBoardEntry entry in entries)
		{
			if (!priorizedStableBoard.Contains(entry))
			{
				continue;
			}
			bool finished = false;
			try
			{
				entry.handler(() => finished = true);
			}
			catch (Exception e)
			{
				Debug.LogError(e);
				finished = true;
			}
			while (!finished && !isBoardOver)
			{
				yield return null;
			}
			if (isBoardOver)
			{
				isRunningStableChain = false;
				yield break;
			}
		}

		isRunningStableChain = false;

		// Handlers may have changed the board: it must settle again first.
		if (!IsBoardSettled())
		{
			isBoardStable = false;
			stableHandled = false;
			yield break;
		}
		if (ResolveMatches())
		{
			yield break;
		}

		isBoardStable = true;
		stableHandled = true;
		wavesSinceMove = 0;
		if (Match3Manager.Instance.scoreSystem != null)
		{
			Match3Manager.Instance.scoreSystem.Multiplier = 1;
		}
		matchesFinder.lastFoundMatches.RemoveAll(tile => tile == null);

		if (OnStableBoard != null)
		{
			OnStableBoard();
		}

		// OnStableBoard handlers may have started something.
		if (!isBoardStable)
		{
			yield break;
		}
		HandleStableBoardInState();
	}

	/// <summary>
	/// While playing: win, then lose, then moves left (shuffle), then the player's turn.
	/// </summary>
	protected virtual void HandleStableBoardInState()
	{
		if (!IsPlaying)
		{
			return;
		}

		AbstractWinCondition winConditions = Match3Manager.Instance.WinConditions;
		AbstractWinCondition winCondition = ActiveBoard != null ? ActiveBoard.winCondition : null;
		if (!winConditionReached && winCondition != null && !winCondition.IsLocked && winCondition.Check())
		{
			winConditionReached = true;
		}
		if (winConditionReached && (winConditions == null || !winConditions.IsLocked))
		{
			WinBoard();
			return;
		}

		LoseMoves loseCondition = Match3Manager.Instance.LoseCondition;
		if (loseCondition != null && loseCondition.CheckLoseCondition())
		{
			ChangeState(loseConditionReachedGameState, null);
			return;
		}

		hasPlayerMoves = matchesFinder.HasPossibleMatches();
		if (!hasPlayerMoves && Match3Manager.Instance.boardShuffleController != null)
		{
			if (Match3Manager.Instance.boardShuffleController.RequestShuffle())
			{
				return;
			}
		}

		SetInputAllowed(true);
	}

	/// <summary>
	/// Back to playing (after a pause): a board already stable gets its turn handled again.
	/// </summary>
	private void ResumePlaying()
	{
		if (isBoardStable && stableHandled && !isRunningStableChain)
		{
			HandleStableBoardInState();
		}
		else
		{
			RequestStableCheck();
		}
	}

	private void HandleOnWinConditionReached(AbstractWinCondition winCondition)
	{
		if (ActiveBoard != null && winCondition == ActiveBoard.winCondition)
		{
			winConditionReached = true;
			RequestStableCheck();
		}
	}

	public void SetInputAllowed(bool allowed)
	{
		if (Match3Manager.IsInstanceValid && Match3Manager.Instance.tileSwitchInput != null)
		{
			Match3Manager.Instance.tileSwitchInput.SetAllowedByLogic(allowed);
		}
	}
	#endregion

	#region Win
	private void WinBoard()
	{
		SetInputAllowed(false);
		if (currentBoardIndex < multiLevels.Count - 1)
		{
			StartCoroutine(NextBoardRoutine());
			return;
		}

		if (Match3Manager.Instance.hintsController != null)
		{
			Match3Manager.Instance.hintsController.StopHintTiles(this, true);
		}
		if (OnWinGameInmediate != null)
		{
			OnWinGameInmediate();
		}
		EnterWinState();
	}

	/// <summary>
	/// The level is won; the base engine goes straight to free fall.
	/// </summary>
	protected virtual void EnterWinState()
	{
		ChangeStateToFreeFall(null);
	}

	/// <summary>
	/// The remaining moves become special tiles that go off, then every special tile left goes off.
	/// </summary>
	protected internal IEnumerator FreeFallRoutine()
	{
		if (OnWinGame != null)
		{
			OnWinGame();
		}
		if (OnFreeFall != null)
		{
			OnFreeFall();
		}

		yield return WaitForSettledBoard();

		LoseMoves loseCondition = Match3Manager.Instance.LoseCondition;
		Board board = ActiveBoard;
		while (loseCondition != null && loseCondition.RemainingMoves > 0 && board != null)
		{
			loseCondition.RemainingMoves = loseCondition.RemainingMoves - 1;
			if (Match3Manager.Instance.scoreSystem != null)
			{
				Match3Manager.Instance.scoreSystem.AddPoints(Match3Manager.Instance.configuration.freeFallPointsPerMove, false);
			}
			TurnRandomTileIntoDirectional(board);
			yield return new WaitForSeconds(0.1f);
		}

		// Every special tile left goes off, one after another.
		int guard = 0;
		AbstractTile trigger;
		while ((trigger = FindIdleTrigger()) != null && guard++ < 200)
		{
			trigger.Destroy();
			yield return WaitForSettledBoard();
		}
		yield return WaitForSettledBoard();

		isBoardOver = true;
		if (OnEndBoard != null)
		{
			OnEndBoard();
		}
		if (OnFreeFallFinished != null)
		{
			OnFreeFallFinished();
		}
	}

	private IEnumerator WaitForSettledBoard()
	{
		// A frame first, so what was just started can move.
		yield return null;
		while (!IsBoardSettled() || matchesFinder.FindMatches(BoardData).Count > 0)
		{
			yield return null;
		}
	}

	private void TurnRandomTileIntoDirectional(Board board)
	{
		List<AbstractTile> candidates = new List<AbstractTile>();
		foreach (AbstractTile tile in board.boardData.GetAllTilesInBoard())
		{
			if (!tile.isTrigger && tile.CanBeMatched && tile.tileColor > 0 && MatchesFinder.IsMatchableTile(tile))
			{
				candidates.Add(tile);
			}
		}
		if (candidates.Count == 0)
		{
			return;
		}
		AbstractTile chosen = candidates[UnityEngine.Random.Range(0, candidates.Count)];
		int type = UnityEngine.Random.Range(0, 2) == 0 ? TileData.TILE_TYPE_HORIZONTAL_ARROW : TileData.TILE_TYPE_VERTICAL_ARROW;
		if (board.boardRenderer.GetTilePrefab(type) == null)
		{
			return;
		}
		BoardCoord coord = chosen.BoardPiece.BoardPosition;
		AbstractTile newTile = board.boardRenderer.SpawnSpecificTileAt(coord, type, chosen.tileColor, false);
		if (newTile != null)
		{
			chosen.DestroyGameObject();
		}
	}

	private AbstractTile FindIdleTrigger()
	{
		BoardData data = BoardData;
		if (data == null)
		{
			return null;
		}
		foreach (AbstractTile tile in data.GetAllTilesInBoard())
		{
			if (tile.isTrigger && !tile.isDestroying && !tile.IsMoving && tile.isDestructible)
			{
				return tile;
			}
		}
		return null;
	}
	#endregion

	#region Lose
	/// <summary>
	/// The lose condition is reached: listeners may solve it (extra moves); the game specific logic
	/// decides when it is lost.
	/// </summary>
	protected internal virtual IEnumerator LoseConditionReachedRoutine()
	{
		if (OnLoseConditionReached != null)
		{
			OnLoseConditionReached();
		}
		yield break;
	}

	/// <summary>
	/// The lose condition no longer holds while it was waiting (moves were added).
	/// </summary>
	protected internal virtual void HandleLoseConditionSolved()
	{
		SolveLoseCondition();
	}

	/// <summary>
	/// Extra moves were given: play goes on.
	/// </summary>
	protected void SolveLoseCondition()
	{
		if (OnLoseConditionReachedSolved != null)
		{
			OnLoseConditionReachedSolved();
		}
		stableHandled = false;
		isBoardStable = false;
		ChangeState(playingGameState, null);
	}

	/// <summary>
	/// The level is lost.
	/// </summary>
	protected void LoseGame()
	{
		if (fsm.GetCurrentState() == lostGameState)
		{
			return;
		}
		isBoardOver = true;
		if (OnLoseGameInmediate != null)
		{
			OnLoseGameInmediate();
		}
		ChangeState(lostGameState, null);
		if (OnEndBoard != null)
		{
			OnEndBoard();
		}
		if (OnLoseGame != null)
		{
			OnLoseGame();
		}
	}
	#endregion
}
