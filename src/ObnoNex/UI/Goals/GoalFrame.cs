using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// HUD frame of one objective of a goal: its thumbnail and what is left of it. It follows the
/// goal's OnUpdateGoalInfo (for a goal of several tiles, only the updates of its own tiles) and
/// raises OnGoalCompleted once, when nothing is left.
/// </summary>
public class GoalFrame : MonoBehaviour
{
	public static event Action<GoalFrame> OnGoalCompleted;

	public Image image;
	public Text label;
	[Tooltip("Shown instead of the label once the objective is done")]
	public GameObject check;

	[HideInInspector]
	public AbstractWinCondition winCondition;
	[HideInInspector]
	public DestroyTilesPair pair;
	[HideInInspector]
	public bool tilesWillFlyToUI;

	private bool completed;

	public void InitComponent(AbstractWinCondition _winCondition, Sprite thumbnail, string text, bool _tilesWillFlyToUI, DestroyTilesPair _pair)
	{
		winCondition = _winCondition;
		pair = _pair;
		tilesWillFlyToUI = _tilesWillFlyToUI;
		completed = false;

		if (image != null && thumbnail != null)
		{
			image.sprite = thumbnail;
		}

		AbstractWinCondition.OnUpdateGoalInfo -= HandleOnUpdateGoalInfo;
		AbstractWinCondition.OnUpdateGoalInfo += HandleOnUpdateGoalInfo;
		SetText(text);
	}

	private void OnDestroy()
	{
		AbstractWinCondition.OnUpdateGoalInfo -= HandleOnUpdateGoalInfo;
	}

	private void HandleOnUpdateGoalInfo(AbstractWinCondition _winCondition, string newText, string variation, AbstractTile tile)
	{
		if (_winCondition != winCondition)
		{
			return;
		}

		// A goal of several tiles tells which tile changed; other frames of the goal keep theirs.
		if (pair != null && tile != null && !AbstractWinCondition.TileMatchesPair(tile, pair))
		{
			return;
		}

		SetText(newText);
	}

	/// <summary>
	/// "0" (nothing left) or "a/b" with a at least b (all found) means done.
	/// </summary>
	private static bool IsDoneText(string text)
	{
		if (string.IsNullOrEmpty(text))
		{
			return false;
		}
		string[] parts = text.Split('/');
		int value;
		if (parts.Length == 2)
		{
			int target;
			return int.TryParse(parts[0], out value) && int.TryParse(parts[1], out target) && value >= target;
		}
		return int.TryParse(text, out value) && value <= 0;
	}

	private void SetText(string text)
	{
		if (label != null)
		{
			label.text = text;
		}

		bool done = IsDoneText(text);
		if (label != null)
		{
			label.gameObject.SetActive(!done || check == null);
		}
		if (check != null)
		{
			check.SetActive(done);
		}

		if (done && !completed)
		{
			completed = true;
			if (OnGoalCompleted != null)
			{
				OnGoalCompleted(this);
			}
		}
	}
}
