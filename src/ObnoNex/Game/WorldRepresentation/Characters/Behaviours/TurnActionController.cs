using UnityEngine;
using Core.Json.Levels.CharactersSerializer;
using ObnoNex.Game.WorldRepresentation.Characters.Behaviours;

/// <summary>
/// Trigger of a character acting every turnsNumber moves of the player on its board: each move
/// counts down; at zero its behaviour asks for a turn and the count starts over. The counter over
/// the character shows the turns left.
/// </summary>
public class TurnActionController : MonoBehaviour
{
	public int turnsNumber = 3;

	private AbstractBaseBehaviour behaviour;
	private UICounterPanelConfigurator counterPanel;
	private int turnsLeft;
	private int boardNumber;
	private bool initialized;

	private void OnDestroy()
	{
		Match3TurnDirector.OnNewMove -= HandleOnNewMove;
	}

	public void InitComponent(AbstractCharacterSerializer jsonData, int boardNumber)
	{
		this.boardNumber = boardNumber;
		behaviour = GetComponentInParent<AbstractBaseBehaviour>();
		CharacterBehaviour character = GetComponentInParent<CharacterBehaviour>();
		counterPanel = character != null ? character.GetComponentInChildren<UICounterPanelConfigurator>() : GetComponentInChildren<UICounterPanelConfigurator>();
		turnsLeft = Mathf.Max(1, turnsNumber);
		if (!initialized)
		{
			initialized = true;
			Match3TurnDirector.OnNewMove += HandleOnNewMove;
		}
		UpdateCounter();
	}

	/// <summary>
	/// Sets the moves left before the character acts.
	/// </summary>
	public void SetTurnsNumber(int turns)
	{
		turnsLeft = Mathf.Max(0, turns);
		UpdateCounter();
	}

	private void HandleOnNewMove(AbstractTile firstTile, AbstractTile secondTile)
	{
		if (Match3Manager.IsInstanceValid && Match3Manager.Instance.ActiveBoard != null && Match3Manager.Instance.ActiveBoard.levelPosition != boardNumber)
		{
			return;
		}
		turnsLeft--;
		if (turnsLeft <= 0)
		{
			turnsLeft = Mathf.Max(1, turnsNumber);
			if (behaviour != null)
			{
				behaviour.AskForTurn();
			}
		}
		UpdateCounter();
	}

	private void UpdateCounter()
	{
		if (counterPanel != null)
		{
			counterPanel.SetCurrentTurns(turnsLeft);
		}
	}
}
