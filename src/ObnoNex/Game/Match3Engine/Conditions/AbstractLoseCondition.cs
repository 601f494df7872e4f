using System;
using System.Collections.Generic;
using ElmeNex.Core.Utils;

/// <summary>
/// Base of the way a board is lost. CheckLose raises OnLoseConditionReached once when Check is
/// true, nothing locks the condition and the board's goals are not met. Lock holds the loss back
/// while someone still acts on the board (an enemy turn, a character action); the last Unlock
/// checks again.
/// </summary>
public abstract class AbstractLoseCondition : UnityEngine.MonoBehaviour
{
	public static event Action<AbstractLoseCondition> OnLoseConditionReached;

	private readonly List<object> lockers = new List<object>();
	private bool isInit;
	private bool isReached;

	public bool IsInit { get { return isInit; } }

	public bool IsReached { get { return isReached; } }

	public bool IsLocked { get { return lockers.Count > 0; } }

	public virtual void InitComponent()
	{
		isInit = true;
		isReached = false;
	}

	public abstract bool Check();

	/// <summary>
	/// Lets the condition be reached again (after the player got more of what ran out).
	/// </summary>
	protected void ResetReached()
	{
		isReached = false;
	}

	public void CheckLose()
	{
		if (isReached || !isInit || IsLocked || !enabled)
		{
			return;
		}

		// A board whose goals are met is won, not lost.
		if (Singleton<Match3Manager>.IsInstanceValid && Singleton<Match3Manager>.Instance.WinConditions != null
			&& Singleton<Match3Manager>.Instance.WinConditions.IsReached)
		{
			return;
		}

		if (Check())
		{
			isReached = true;
			if (OnLoseConditionReached != null)
			{
				OnLoseConditionReached(this);
			}
		}
	}

	public void Lock(object locker)
	{
		if (!lockers.Contains(locker))
		{
			lockers.Add(locker);
		}
	}

	public void Unlock(object locker)
	{
		if (lockers.Remove(locker) && lockers.Count == 0)
		{
			CheckLose();
		}
	}
}
