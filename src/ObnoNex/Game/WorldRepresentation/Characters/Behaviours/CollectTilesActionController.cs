using System.Collections.Generic;
using UnityEngine;
using Core.Json.Levels.CharactersSerializer;
using ObnoNex.blackBoard;
using ObnoNex.Game.WorldRepresentation.Characters.Behaviours;

/// <summary>
/// Trigger of a collecting character: counts the tiles of its recipe (the first "destroyTiles" pair
/// of the character's data, plus the tier's offset) destroyed on its board; when the recipe is
/// complete its behaviour asks for a turn and the count starts over. The counter over the character
/// shows the tiles still to collect.
/// </summary>
public class CollectTilesActionController : MonoBehaviour
{
	public static List<CollectTilesActionController> allCollectTilesActionController = new List<CollectTilesActionController>();

	/// <summary>
	/// The recipe: current counts the tiles collected in this round.
	/// </summary>
	public DestroyTilesPair tilePair = new DestroyTilesPair();

	private AbstractBaseBehaviour behaviour;
	private UICounterPanelConfigurator counterPanel;
	private int boardNumber;
	private bool initialized;
	private bool gameEnded;

	public int Remaining
	{
		get { return Mathf.Max(0, tilePair.number - tilePair.current); }
	}

	private void OnDestroy()
	{
		allCollectTilesActionController.Remove(this);
		Match3TurnDirector.OnAnyTileDestroyed -= HandleOnAnyTileDestroyed;
		Match3Logic.OnWinGame -= Match3Logic_OnEndGame;
		Match3Logic.OnLoseGame -= Match3Logic_OnEndGame;
	}

	public void InitComponent(AbstractCharacterSerializer jsonData, int boardNumber)
	{
		this.boardNumber = boardNumber;
		behaviour = GetComponentInParent<AbstractBaseBehaviour>();
		CharacterBehaviour character = GetComponentInParent<CharacterBehaviour>();
		counterPanel = character != null ? character.GetComponentInChildren<UICounterPanelConfigurator>() : GetComponentInChildren<UICounterPanelConfigurator>();

		CharacterCollectSerializer collectData = jsonData as CharacterCollectSerializer;
		if (collectData != null && collectData.destroyTiles != null && collectData.destroyTiles.Count > 0 && collectData.destroyTiles[0] != null)
		{
			tilePair = collectData.destroyTiles[0].Clone() as DestroyTilesPair;
			if (collectData.recipeOffset != null && BlackBoard.IsInstanceValid)
			{
				tilePair.number += collectData.recipeOffset.GetOffset(BlackBoard.Instance.Difficulty);
			}
		}
		tilePair.current = 0;

		if (!initialized)
		{
			initialized = true;
			allCollectTilesActionController.Add(this);
			Match3TurnDirector.OnAnyTileDestroyed += HandleOnAnyTileDestroyed;
			Match3Logic.OnWinGame += Match3Logic_OnEndGame;
			Match3Logic.OnLoseGame += Match3Logic_OnEndGame;
		}
		UpdateCounter();
	}

	/// <summary>
	/// Sets how many tiles are still to collect before the character acts.
	/// </summary>
	public void SetCurrentDestroyTiles(int remaining)
	{
		tilePair.current = Mathf.Clamp(tilePair.number - remaining, 0, tilePair.number);
		UpdateCounter();
	}

	private void Match3Logic_OnEndGame()
	{
		gameEnded = true;
	}

	private void HandleOnAnyTileDestroyed(AbstractTile tile)
	{
		if (gameEnded || tile == null || tilePair == null || tilePair.number <= 0 || !tilePair.Matches(tile) || !IsOnActiveBoard())
		{
			return;
		}
		tilePair.current++;
		if (tilePair.current >= tilePair.number)
		{
			tilePair.current = 0;
			if (behaviour != null)
			{
				behaviour.AskForTurn();
			}
		}
		UpdateCounter();
	}

	private bool IsOnActiveBoard()
	{
		return !Match3Manager.IsInstanceValid || Match3Manager.Instance.ActiveBoard == null
			|| Match3Manager.Instance.ActiveBoard.levelPosition == boardNumber;
	}

	private void UpdateCounter()
	{
		if (counterPanel != null)
		{
			counterPanel.SetCurrentDestroyTiles(Remaining);
		}
	}
}
