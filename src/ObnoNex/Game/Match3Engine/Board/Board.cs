using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One board of a level: its pieces and tiles (children), its renderer, its win and lose conditions
/// and its board controllers. levelPosition is its index among the level's boards.
/// </summary>
public class Board : MonoBehaviour
{
	public int levelPosition;

	public Match3BoardRenderer boardRenderer;
	public AbstractWinCondition winCondition;
	public LoseMoves loseCondition;
	public List<AbstractBoardController> abstractBoardControllers = new List<AbstractBoardController>();

	/// <summary>
	/// Template of the background drawn under every piece (set by the level loader).
	/// </summary>
	[HideInInspector]
	public GameObject boardPieceBackground;

	[HideInInspector]
	public BoardData boardData;

	private bool isInitialized;

	/// <summary>
	/// The pieces of this board draw their background with a copy of the given object, which is
	/// kept hidden as a template.
	/// </summary>
	public void OverrideBoardPieceBackgrounds(GameObject background)
	{
		boardPieceBackground = background;
		if (background != null)
		{
			background.SetActive(false);
		}
	}

	/// <summary>
	/// Finds the board's parts and builds its data, pieces and first tiles.
	/// </summary>
	public void InitComponent()
	{
		if (isInitialized)
		{
			return;
		}

		if (boardRenderer == null)
		{
			boardRenderer = GetComponentInChildren<Match3BoardRenderer>(true);
		}
		if (boardRenderer == null)
		{
			boardRenderer = gameObject.AddComponent<Match3BoardRenderer>();
		}
		if (winCondition == null)
		{
			winCondition = GetComponentInChildren<AbstractWinCondition>(true);
		}
		if (loseCondition == null)
		{
			loseCondition = GetComponentInChildren<LoseMoves>(true);
		}

		boardData = boardRenderer.SetupBoard(this);
		isInitialized = true;
	}

	/// <summary>
	/// Starts the board controllers, then announces the board as set up.
	/// </summary>
	public void InitControllers()
	{
		abstractBoardControllers = new List<AbstractBoardController>(GetComponentsInChildren<AbstractBoardController>(true));
		foreach (AbstractBoardController controller in abstractBoardControllers)
		{
			controller.InitComponent();
		}
		boardRenderer.FinishSetup();
	}
}

/// <summary>
/// Root object of a level built from data or loaded as a prefab: its child boards, in play order.
/// </summary>
public class MultiBoardLevel : MonoBehaviour
{
	public Board[] boards;

	public Board[] Boards
	{
		get
		{
			if (boards == null || boards.Length == 0)
			{
				boards = GetComponentsInChildren<Board>(true);
			}
			return boards;
		}
	}
}
