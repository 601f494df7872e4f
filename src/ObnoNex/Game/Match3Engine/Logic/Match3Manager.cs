using System.Collections.Generic;
using ElmeNex.Core.Utils;
using ObnoNex.Game.Match3Engine.GameFlow;
using UnityEngine;

/// <summary>
/// Tuning of the match-3 engine.
/// </summary>
[System.Serializable]
public class Match3Configuration
{
	[Header("Gravity")]
	public float tileGravity_initialSpeed = 4f;
	public float tileGravity_acceleration = 30f;
	public float tileGravity_maxSpeed = 14f;
	/// <summary>
	/// Fraction of a tile a spawned tile travels before it shows in front of the board mask.
	/// </summary>
	public float tileGravity_distanceUntilOutOfMask = 0.5f;

	[Header("Switch")]
	public float tileSwitch_duration = 0.2f;
	/// <summary>
	/// Fraction of a tile the finger must drag before the tile is switched.
	/// </summary>
	public float tileSwitch_dragThreshold = 0.4f;

	[Header("Flow")]
	public float showBoardDelay = 0.2f;
	public float showBoardDuration = 0.5f;
	public float hideBoardDelay = 0.5f;
	public float hideBoardDuration = 0.5f;
	/// <summary>
	/// Seconds of a stable board without moves before a hint shows.
	/// </summary>
	public float hintDelay = 5f;
	/// <summary>
	/// Points for each move left when a level is won.
	/// </summary>
	public int freeFallPointsPerMove = 300;
}

/// <summary>
/// The heart of a level: it holds the parts of the match-3 engine (logic, turn director, input,
/// hints, shuffle, score…) and the board being played. Parts not wired in the scene are found on
/// the manager's object or added to it when it wakes up.
/// </summary>
public class Match3Manager : Singleton<Match3Manager>
{
	#region Parts
	[Header("Engine")]
	public Match3Logic logic;
	public Match3TurnDirector match3TurnDirector;
	public BoardAnimations boardAnimations;
	public SWTileSwitchInput tileSwitchInput;
	public HintsController hintsController;
	public BoardShuffleController boardShuffleController;
	public TriggersCombinedController triggersCombinedController;
	public ProbabilisticSpawnController probabilisticSpawnController;
	public ScoreSystem scoreSystem;
	/// <summary>
	/// The board's sounds: its combo sound plays for each cascade of a move.
	/// </summary>
	public Match3BoardAudioLibrary audioLibrary;

	[Header("Assets")]
	public TileTypeAsset tileTypeAsset;
	public ColorsAsset colorsAsset;
	public StableBoardPrioritySystem stableBoardPriorityAsset;
	public Match3Configuration configuration = new Match3Configuration();

	/// <summary>
	/// Tile prefabs any board of the level may spawn (each board's renderer list is searched first).
	/// </summary>
	public List<GameObject> tilesPrefabs = new List<GameObject>();

	[Header("Scene")]
	public Transform boardVisualContainer;
	public Transform fxPool;
	public Camera gameCamera;
	public Camera layoutCamera;
	#endregion

	private Board activeBoard;

	#region Properties
	/// <summary>
	/// The board being played.
	/// </summary>
	public Board ActiveBoard
	{
		get { return activeBoard; }
		set { activeBoard = value; }
	}

	public BoardData boardData
	{
		get { return activeBoard != null ? activeBoard.boardData : null; }
	}

	public MatchesFinder matchesController
	{
		get { return logic != null ? logic.matchesFinder : null; }
	}

	/// <summary>
	/// The top goal of the board being played (usually the group of all its goals).
	/// </summary>
	public AbstractWinCondition WinConditions
	{
		get { return activeBoard != null ? activeBoard.winCondition : null; }
	}

	public LoseMoves LoseCondition
	{
		get { return activeBoard != null ? activeBoard.loseCondition : null; }
	}
	#endregion

	#region MonoBehaviour
	private void Awake()
	{
		WireParts();
	}

	protected override void OnInstanceRegistered()
	{
		WireParts();
	}

	/// <summary>
	/// Fills every part that the scene did not wire.
	/// </summary>
	private void WireParts()
	{
		if (logic == null)
		{
			logic = FindPart<Match3Logic>();
			if (logic == null)
			{
				logic = gameObject.AddComponent<GameFlowLogic>();
			}
		}
		if (match3TurnDirector == null) match3TurnDirector = FindPart<Match3TurnDirector>() ?? gameObject.AddComponent<Match3TurnDirector>();
		if (boardAnimations == null) boardAnimations = FindPart<BoardAnimations>() ?? gameObject.AddComponent<BoardAnimations>();
		if (tileSwitchInput == null) tileSwitchInput = FindPart<SWTileSwitchInput>() ?? gameObject.AddComponent<SWTileSwitchInput>();
		if (hintsController == null) hintsController = FindPart<HintsController>() ?? gameObject.AddComponent<HintsController>();
		if (boardShuffleController == null) boardShuffleController = FindPart<BoardShuffleController>() ?? gameObject.AddComponent<BoardShuffleController>();
		if (triggersCombinedController == null) triggersCombinedController = FindPart<TriggersCombinedController>() ?? gameObject.AddComponent<TriggersCombinedController>();
		if (probabilisticSpawnController == null) probabilisticSpawnController = FindPart<ProbabilisticSpawnController>() ?? gameObject.AddComponent<ProbabilisticSpawnController>();
		if (scoreSystem == null) scoreSystem = FindPart<ScoreSystem>() ?? gameObject.AddComponent<SWScoreSystem>();
		if (configuration == null) configuration = new Match3Configuration();
		if (stableBoardPriorityAsset == null) stableBoardPriorityAsset = ScriptableObject.CreateInstance<StableBoardPrioritySystem>();

		if (boardVisualContainer == null)
		{
			boardVisualContainer = CreateChild("BoardVisualContainer");
		}
		if (fxPool == null)
		{
			fxPool = CreateChild("FxPool");
		}
		if (gameCamera == null)
		{
			gameCamera = Camera.main;
		}
		if (layoutCamera == null)
		{
			layoutCamera = gameCamera;
		}
	}

	/// <summary>
	/// A part on this object or under it. The ?? chains above rely on a real null here, never a
	/// destroyed component.
	/// </summary>
	private T FindPart<T>() where T : Component
	{
		T part = GetComponentInChildren<T>(true);
		return part != null ? part : null;
	}

	private Transform CreateChild(string childName)
	{
		Transform child = transform.Find(childName);
		if (child == null)
		{
			child = new GameObject(childName).transform;
			child.SetParent(transform, false);
		}
		return child;
	}
	#endregion

	#region Boards
	/// <summary>
	/// Makes the given board the one played: the others are hidden.
	/// </summary>
	public void SetActiveBoard(Board board)
	{
		activeBoard = board;
		if (board == null)
		{
			return;
		}
		if (logic != null && logic.multiLevels != null)
		{
			foreach (GameObject level in logic.multiLevels)
			{
				if (level != null)
				{
					level.SetActive(level == board.gameObject);
				}
			}
		}
		board.gameObject.SetActive(true);
	}
	#endregion
}
