using System;
using System.Collections.Generic;
using ElmeNex.Core.Utils;
using UnityEngine;

/// <summary>
/// Shows the player a possible move after some seconds of a stable board without moves
/// (OnAnimHintTiles), and hides it when the player moves (OnStopAnimHintTiles). Mechanics that must
/// not be disturbed stop the hints with a lock (StopHintTiles(owner, true)) and release it with
/// ShowHint(owner, true).
/// </summary>
public class HintsController : MonoBehaviour
{
	public event Action<PossibleMatch> OnAnimHintTiles;
	public event Action OnStopAnimHintTiles;

	private readonly List<object> lockers = new List<object>();
	private float stableTime = -1f;
	private PossibleMatch currentHint;

	public bool IsLocked
	{
		get { return lockers.Count > 0; }
	}

	/// <summary>
	/// Hides the hint shown; with lockHints the hints stay off until the owner calls ShowHint.
	/// </summary>
	public void StopHintTiles(object owner, bool lockHints)
	{
		if (lockHints && owner != null && !lockers.Contains(owner))
		{
			lockers.Add(owner);
		}
		stableTime = -1f;
		if (currentHint != null)
		{
			currentHint = null;
			if (OnStopAnimHintTiles != null)
			{
				OnStopAnimHintTiles();
			}
		}
	}

	/// <summary>
	/// Releases the owner's lock (when unlock) and starts counting again toward the next hint.
	/// </summary>
	public void ShowHint(object owner, bool unlock)
	{
		if (unlock)
		{
			lockers.Remove(owner);
		}
		if (lockers.Count == 0)
		{
			stableTime = 0f;
		}
	}

	/// <summary>
	/// Shows a hint now, if there is a move to show.
	/// </summary>
	public bool ShowHintNow()
	{
		if (IsLocked || !Match3Manager.IsInstanceValid || Match3Manager.Instance.logic == null)
		{
			return false;
		}
		List<PossibleMatch> possibleMatches = new List<PossibleMatch>();
		Match3Manager.Instance.logic.matchesFinder.FindPossibleMatches(ref possibleMatches, true);
		if (possibleMatches.Count == 0)
		{
			return false;
		}

		// The move lining up the most tiles.
		PossibleMatch best = possibleMatches[0];
		foreach (PossibleMatch match in possibleMatches)
		{
			if (match.matcheableTiles.Count > best.matcheableTiles.Count)
			{
				best = match;
			}
		}
		currentHint = best;
		if (OnAnimHintTiles != null)
		{
			OnAnimHintTiles(best);
		}
		return true;
	}

	private void OnEnable()
	{
		Match3Logic.OnStableBoard += HandleOnStableBoard;
		Match3TurnDirector.OnNewMove += HandleOnNewMove;
		BoardAnimations.OnUserStartedTilesSwitch += HandleOnUserStartedTilesSwitch;
	}

	private void OnDisable()
	{
		Match3Logic.OnStableBoard -= HandleOnStableBoard;
		Match3TurnDirector.OnNewMove -= HandleOnNewMove;
		BoardAnimations.OnUserStartedTilesSwitch -= HandleOnUserStartedTilesSwitch;
	}

	private void Update()
	{
		if (stableTime < 0f || currentHint != null || IsLocked || !Match3Manager.IsInstanceValid)
		{
			return;
		}
		Match3Logic logic = Match3Manager.Instance.logic;
		if (logic == null || !logic.CanPlayerMove())
		{
			stableTime = -1f;
			return;
		}
		stableTime += Time.deltaTime;
		float delay = Match3Manager.Instance.configuration != null ? Match3Manager.Instance.configuration.hintDelay : 5f;
		if (stableTime >= delay)
		{
			stableTime = -1f;
			ShowHintNow();
		}
	}

	private void HandleOnStableBoard()
	{
		if (currentHint == null && !IsLocked)
		{
			stableTime = 0f;
		}
	}

	private void HandleOnNewMove(AbstractTile firstTile, AbstractTile secondTile)
	{
		StopHintTiles(null, false);
	}

	private void HandleOnUserStartedTilesSwitch(AbstractTile firstTile, AbstractTile secondTile)
	{
		StopHintTiles(null, false);
	}
}
