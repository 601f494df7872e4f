using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using ObnoNex.Game.WorldRepresentation.Characters.Behaviours;

/// <summary>
/// The usual character behaviour: its action is its actors (AbstractBaseBehaviourActor on its object,
/// in component order, then on its children), run one after the other — each starts when the previous one has finished
/// (or after actorMaxSeconds, for an actor waiting on an animation that never ends). Actors share
/// the targets (targetPieces, chosen by a SelectTargets actor; targetCharacters, the other
/// characters of the board) and ask for what happens where they land (FinalLogicChooser), done by
/// the helpers beside them.
/// </summary>
public class BaseBehaviour : AbstractBaseBehaviour
{
	/// <summary>
	/// What a thrown tile or graphic does when it reaches its target. Saved by number.
	/// </summary>
	public enum FinalLogic
	{
		None = 0,
		DestroyTile = 1,
		SpawnTile = 2,
		ResetTargetUICount = 3
	}

	public static event Action<BaseBehaviour, AbstractBoardPiece> OnTileDestructionNeeded;
	public static event Action<BaseBehaviour, AbstractBoardPiece, Transform> OnTileSpawnNeeded;
	public static event Action<BaseBehaviour> OnResetTargetUICountNeeded;

	/// <summary>
	/// Longest wait for one actor before the next one starts.
	/// </summary>
	public float actorMaxSeconds = 10f;

	[HideInInspector]
	public List<AbstractBoardPiece> targetPieces = new List<AbstractBoardPiece>();
	[HideInInspector]
	public List<Transform> targetCharacters = new List<Transform>();

	private AbstractBaseBehaviourActor currentActor;

	protected override void OnDestroy()
	{
		base.OnDestroy();
		StopAllCoroutines();
	}

	protected override void DoAction()
	{
		targetPieces = new List<AbstractBoardPiece>();
		UpdateTargetCharacters();
		StartCoroutine(RunActors());
	}

	/// <summary>
	/// Does what the landing of a thrown tile or graphic asks for on the target piece.
	/// </summary>
	public void FinalLogicChooser(FinalLogic logic, AbstractBoardPiece targetPiece = null, Transform origin = null)
	{
		switch (logic)
		{
			case FinalLogic.DestroyTile:
				if (OnTileDestructionNeeded != null)
				{
					OnTileDestructionNeeded(this, targetPiece);
				}
				break;
			case FinalLogic.SpawnTile:
				if (OnTileSpawnNeeded != null)
				{
					OnTileSpawnNeeded(this, targetPiece, origin);
				}
				break;
			case FinalLogic.ResetTargetUICount:
				if (OnResetTargetUICountNeeded != null)
				{
					OnResetTargetUICountNeeded(this);
				}
				break;
		}
	}

	/// <summary>
	/// Called by an actor when its part is done.
	/// </summary>
	public void HandleActorFinished(AbstractBaseBehaviourActor actor)
	{
		if (actor == currentActor)
		{
			currentActor = null;
		}
	}

	private IEnumerator RunActors()
	{
		AbstractBaseBehaviourActor[] actors = GetComponentsInChildren<AbstractBaseBehaviourActor>();
		for (int i = 0; i < actors.Length; i++)
		{
			AbstractBaseBehaviourActor actor = actors[i];
			if (actor == null || !actor.enabled || actor.Behaviour != this)
			{
				continue;
			}
			currentActor = actor;
			actor.DoAction();
			float elapsed = 0f;
			while (currentActor == actor && actor != null && actor.IsActing && elapsed < actorMaxSeconds)
			{
				elapsed += Time.deltaTime;
				yield return null;
			}
			currentActor = null;
		}
		FinishAction();
	}

	/// <summary>
	/// The other characters of this board, in slot order.
	/// </summary>
	private void UpdateTargetCharacters()
	{
		List<CharacterBehaviour> others = new List<CharacterBehaviour>();
		foreach (CharacterBehaviour character in CharacterBehaviour.allCharacters)
		{
			if (character != null && character != myCharacterBehaviour && character.BoardNumber == boardNumber)
			{
				others.Add(character);
			}
		}
		others.Sort((a, b) => a.Position.CompareTo(b.Position));
		targetCharacters = new List<Transform>();
		foreach (CharacterBehaviour character in others)
		{
			targetCharacters.Add(character.transform);
		}
	}
}
