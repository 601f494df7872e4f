using System.Collections.Generic;
using ElmeNex.Core.Utils;

/// <summary>
/// Base of the way a board is lost. The game asks CheckLoseCondition at every stable board: true
/// when Check is true, nothing locks the condition and the board's goals are not met. Lock holds
/// the loss back while someone still acts on the board (an enemy turn, a character action); the
/// last Unlock has the board checked again.
/// </summary>
public abstract class AbstractLoseCondition : UnityEngine.MonoBehaviour
{
	private readonly List<object> lockers = new List<object>();
	private bool isInit;

	public bool IsInit { get { return isInit; } }

	public bool IsLocked { get { return lockers.Count > 0; } }

	public virtual void InitComponent()
	{
		isInit = true;
	}

	public abstract bool Check();

	public bool CheckLoseCondition()
	{
		if (!isInit || IsLocked || !enabled)
		{
			return false;
		}

		// A board whose goals are met is won, not lost.
		if (Singleton<Match3Manager>.IsInstanceValid && Singleton<Match3Manager>.Instance.WinConditions != null
			&& (Singleton<Match3Manager>.Instance.WinConditions.IsReached || Singleton<Match3Manager>.Instance.WinConditions.Check()))
		{
			return false;
		}

		return Check();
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
		if (lockers.Remove(locker) && lockers.Count == 0 && Check())
		{
			// The board may already be stable: have it checked again so the loss is seen.
			if (Singleton<Match3Manager>.IsInstanceValid && Singleton<Match3Manager>.Instance.logic != null)
			{
				Singleton<Match3Manager>.Instance.logic.IsBoardStable = false;
			}
		}
	}
}
