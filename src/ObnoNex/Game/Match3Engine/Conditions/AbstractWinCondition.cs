using System;
using System.Collections.Generic;
using ElmeNex.Core.Utils;
using UnityEngine;

/// <summary>
/// Base of a level goal. A goal counts its progress from board events, shows it through goal
/// frames (OnCreateGoalInfo creates one frame per objective, OnUpdateGoalInfo refreshes it) and
/// calls CheckWin when it may be met. A goal that belongs to a MultipleWinConditions passes the check
/// to it; the top goal raises OnWinConditionReached once, when Check is true and nobody locks it.
/// </summary>
public abstract class AbstractWinCondition : MonoBehaviour
{
	#region Events

	/// <summary>
	/// (goal, thumbnail, starting text, whether tiles fly to the frame, objective pair or null).
	/// </summary>
	public static event Action<AbstractWinCondition, Sprite, string, bool, DestroyTilesPair> OnCreateGoalInfo;

	/// <summary>
	/// (goal, new text of the frame, variation such as "-1", tile that caused it or null).
	/// </summary>
	public static event Action<AbstractWinCondition, string, string, AbstractTile> OnUpdateGoalInfo;

	/// <summary>
	/// The top goal of the board is met.
	/// </summary>
	public static event Action<AbstractWinCondition> OnWinConditionReached;

	#endregion

	/// <summary>
	/// The group this goal belongs to; null for the board's top goal.
	/// </summary>
	[HideInInspector]
	public MultipleWinConditions ownerCondition;

	private readonly List<object> lockers = new List<object>();
	private bool isInit;
	private bool isReached;

	public bool IsInit { get { return isInit; } }

	public bool IsReached { get { return isReached; } }

	public bool IsLocked { get { return lockers.Count > 0; } }

	public abstract string messageError { get; }

	/// <summary>
	/// Whether this goal belongs to the board being played (goals of the other boards of a level
	/// ignore the board events).
	/// </summary>
	public bool IsOnActiveBoard
	{
		get
		{
			AbstractWinCondition top = this;
			while (top.ownerCondition != null && top.ownerCondition != top)
			{
				top = top.ownerCondition;
			}
			if (!Singleton<Match3Manager>.IsInstanceValid || Singleton<Match3Manager>.Instance.WinConditions == null)
			{
				return true;
			}
			return Singleton<Match3Manager>.Instance.WinConditions == top;
		}
	}

	#region Life cycle

	/// <summary>
	/// Called when the board is built, before the first move. Subclasses count their starting state
	/// after calling base.
	/// </summary>
	public virtual void InitComponent()
	{
		isInit = true;
		isReached = false;
	}

	/// <summary>
	/// Lays out the goal frames of this goal (raises OnCreateGoalInfo for each objective).
	/// </summary>
	public void InitGoalInfo()
	{
		InitializeGoalInfo();
	}

	protected virtual void InitializeGoalInfo()
	{
	}

	#endregion

	#region Goal info

	protected void CreateAndInitializeGoalInfo(Sprite thumbnail, string text, bool tilesWillFlyToUI, DestroyTilesPair pair)
	{
		if (OnCreateGoalInfo != null)
		{
			OnCreateGoalInfo(this, thumbnail, text, tilesWillFlyToUI, pair);
		}
	}

	protected void UpdateGoalInfo(AbstractWinCondition winCondition, string newText, string variation, AbstractTile tile)
	{
		if (OnUpdateGoalInfo != null)
		{
			OnUpdateGoalInfo(winCondition, newText, variation, tile);
		}
	}

	#endregion

	#region Conditions

	public abstract object[] GetCondition();

	public abstract AbstractWinCondition[] GetWinConditions();

	public abstract bool CheckErrors();

	public abstract bool Check();

	/// <summary>
	/// Called when the goal is met, so it can settle what it needs (score, pending counts).
	/// </summary>
	protected abstract void UpdateMinimumWinRequirement();

	/// <summary>
	/// From 0 (nothing done) to 1 (met).
	/// </summary>
	public virtual float CalculateObjectiveProgress()
	{
		return Check() ? 1f : 0f;
	}

	public virtual int GetObjectivesLeft()
	{
		return Check() ? 0 : 1;
	}

	public virtual Sprite GetThumbnail(int index = 0)
	{
		return null;
	}

	public virtual WinConditionStatusData GetWinConditionStatus()
	{
		return new WinConditionStatusData(0);
	}

	/// <summary>
	/// Checks the board's goals: inside a group the group decides; a top goal that is met and not
	/// locked is reached (once).
	/// </summary>
	public void CheckWin()
	{
		if (ownerCondition != null && ownerCondition != this)
		{
			ownerCondition.CheckWin();
			return;
		}

		if (isReached || !isInit || IsLocked || !enabled)
		{
			return;
		}

		if (Check())
		{
			isReached = true;
			UpdateMinimumWinRequirement();
			if (OnWinConditionReached != null)
			{
				OnWinConditionReached(this);
			}
		}
	}

	#endregion

	#region Lock

	/// <summary>
	/// While locked the goal is not reached, even when met.
	/// </summary>
	public void Lock(object locker)
	{
		if (!lockers.Contains(locker))
		{
			lockers.Add(locker);
		}
	}

	#endregion

	#region Helpers

	/// <summary>
	/// Whether a tile counts for an objective pair (by family, colour or type).
	/// </summary>
	public static bool TileMatchesPair(AbstractTile tile, DestroyTilesPair pair)
	{
		return pair != null && pair.Matches(tile);
	}

	protected static int Remaining(DestroyTilesPair pair)
	{
		return pair.Pending;
	}

	#endregion
}
