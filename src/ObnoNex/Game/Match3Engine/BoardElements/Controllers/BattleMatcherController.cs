using System.Collections;
using System.Collections.Generic;
using ElmeNex.Core.Utils;
using UnityEngine;

/// <summary>
/// The versus enemy: in its turn it makes a move on the board like a player. With a chance of
/// difficulty (0 to 100) it picks the best move (the one that takes most pieces from the player,
/// then the longest); otherwise any move. chanceToCreateTrigger makes it prefer moves of four or
/// more (special tiles), at most consecutiveTurnsEnemyCanCreateTriggers turns in a row (-1: no
/// limit); chanceToIncludeTriggers makes it prefer moves that use a special tile.
/// </summary>
public class BattleMatcherController : BattleController
{
	[Range(0f, 100f)]
	public float difficulty = 100f;
	[Range(0f, 100f)]
	public float chanceToCreateTrigger;
	public int consecutiveTurnsEnemyCanCreateTriggers = -1;
	[Range(0f, 100f)]
	public float chanceToIncludeTriggers;

	private int consecutiveTriggerTurns;
	private Coroutine actionRoutine;

	public override void DoAction()
	{
		if (actionRoutine != null)
		{
			StopCoroutine(actionRoutine);
		}
		actionRoutine = StartCoroutine(EnemyMove());
	}

	public override void CancelAction()
	{
		if (actionRoutine != null)
		{
			StopCoroutine(actionRoutine);
			actionRoutine = null;
		}
		base.CancelAction();
	}

	private IEnumerator EnemyMove()
	{
		if (delayBeforeAction > 0f)
		{
			yield return new WaitForSeconds(delayBeforeAction);
		}

		List<PossibleMatch> possibleMatches = new List<PossibleMatch>();
		if (Singleton<Match3Manager>.IsInstanceValid && Match3Manager.Instance.logic != null && Match3Manager.Instance.logic.matchesFinder != null)
		{
			Match3Manager.Instance.logic.matchesFinder.FindPossibleMatches(ref possibleMatches, true);
		}

		bool moved = false;
		while (!moved && possibleMatches.Count > 0)
		{
			PossibleMatch chosen = ChooseMatch(possibleMatches);
			possibleMatches.Remove(chosen);
			moved = TryMove(chosen);
			if (moved)
			{
				bool createsTrigger = chosen.matcheableTiles.Count >= 4;
				consecutiveTriggerTurns = createsTrigger ? consecutiveTriggerTurns + 1 : 0;
			}
		}

		if (!moved)
		{
			// No move left for the enemy: its turn is lost.
			actionRoutine = null;
			CancelAction();
			yield break;
		}

		// The move is done when its matches and falls are over.
		yield return null;
		while (!Match3Manager.Instance.logic.IsBoardStable)
		{
			yield return null;
		}
		actionRoutine = null;
		FinishAction();
	}

	private static bool TryMove(PossibleMatch match)
	{
		if (match == null || match.toMoveTile == null)
		{
			return false;
		}
		Match3BoardPiece piece = match.toMoveTile.BoardPiece as Match3BoardPiece;
		if (piece == null)
		{
			return false;
		}
		Match3BoardPiece target = piece.GetNeighbor(GetLinkType(match.directionToMove));
		if (target == null || target.Tile == null)
		{
			return false;
		}
		return Match3Manager.Instance.boardAnimations.TryToMoveTile(match.toMoveTile, target.Tile);
	}

	private static Match3BoardPiece.LinkType GetLinkType(DirectionToMoveTile direction)
	{
		switch (direction)
		{
			case DirectionToMoveTile.Up: return Match3BoardPiece.LinkType.Top;
			case DirectionToMoveTile.Right: return Match3BoardPiece.LinkType.Right;
			case DirectionToMoveTile.Down: return Match3BoardPiece.LinkType.Bottom;
			case DirectionToMoveTile.Left: return Match3BoardPiece.LinkType.Left;
		}
		return Match3BoardPiece.LinkType.Count;
	}

	private PossibleMatch ChooseMatch(List<PossibleMatch> matches)
	{
		List<PossibleMatch> candidates = matches;

		bool canCreateTrigger = consecutiveTurnsEnemyCanCreateTriggers < 0 || consecutiveTriggerTurns < consecutiveTurnsEnemyCanCreateTriggers;
		List<PossibleMatch> triggerMakers = matches.FindAll(match => match.matcheableTiles.Count >= 4);
		if (!canCreateTrigger && triggerMakers.Count < matches.Count)
		{
			candidates = matches.FindAll(match => match.matcheableTiles.Count < 4);
		}
		else if (triggerMakers.Count > 0 && Random.Range(0f, 100f) < chanceToCreateTrigger)
		{
			candidates = triggerMakers;
		}

		List<PossibleMatch> withTriggers = candidates.FindAll(match => match.matcheableTiles.Exists(tile => tile != null && tile.isTrigger));
		if (withTriggers.Count > 0 && Random.Range(0f, 100f) < chanceToIncludeTriggers)
		{
			candidates = withTriggers;
		}

		if (Random.Range(0f, 100f) < difficulty)
		{
			PossibleMatch best = null;
			int bestScore = int.MinValue;
			foreach (PossibleMatch match in candidates)
			{
				int score = ScoreMatch(match);
				if (score > bestScore)
				{
					best = match;
					bestScore = score;
				}
			}
			return best;
		}
		return candidates[Random.Range(0, candidates.Count)];
	}

	/// <summary>
	/// Pieces taken from the player weigh most, then free pieces, then the length of the line.
	/// </summary>
	private static int ScoreMatch(PossibleMatch match)
	{
		int score = match.matcheableTiles.Count;
		foreach (AbstractTile tile in match.matcheableTiles)
		{
			BattleBoardPiece piece = tile != null ? tile.BoardPiece as BattleBoardPiece : null;
			if (piece == null)
			{
				continue;
			}
			if (piece.ownedBy == BattleBoardPiece.PieceOwnedBy.player)
			{
				score += 10;
			}
			else if (piece.ownedBy == BattleBoardPiece.PieceOwnedBy.none)
			{
				score += 5;
			}
		}
		return score;
	}
}
