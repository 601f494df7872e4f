using System;
using UnityEngine;
using Core.Json.Levels.CharactersSerializer;

/// <summary>
/// One part of a BaseBehaviour's action (select targets, throw tiles, play an animation...). The
/// behaviour calls DoAction when the part's turn comes; the part calls FinishAction when it is done
/// (at once, or when its animation or its thrown objects end). Its behaviour is the nearest
/// BaseBehaviour on its object or above it.
/// </summary>
public abstract class AbstractBaseBehaviourActor : MonoBehaviour
{
	/// <summary>
	/// A tile (or graphic) was thrown at a board piece.
	/// </summary>
	public static event Action<AbstractBaseBehaviourActor, AbstractBoardPiece> OnThrowFakeTile;
	/// <summary>
	/// A graphic was thrown at a character.
	/// </summary>
	public static event Action<AbstractBaseBehaviourActor, Transform> OnThrowGraphic;

	public bool waitForStableBoardToStart = true;

	protected BaseBehaviour baseBehaviour;
	private bool isActing;

	public bool IsActing
	{
		get { return isActing; }
	}

	public BaseBehaviour Behaviour
	{
		get { return baseBehaviour; }
	}

	protected virtual void Awake()
	{
		baseBehaviour = GetComponentInParent<BaseBehaviour>();
	}

	public virtual void InitComponent(AbstractCharacterSerializer jsonData, int boardNumber)
	{
	}

	public virtual void DoAction()
	{
		isActing = true;
	}

	public virtual void FinishAction()
	{
		if (!isActing)
		{
			return;
		}
		isActing = false;
		if (baseBehaviour != null)
		{
			baseBehaviour.HandleActorFinished(this);
		}
	}

	protected void RaiseThrowFakeTile(AbstractBoardPiece targetPiece)
	{
		if (OnThrowFakeTile != null)
		{
			OnThrowFakeTile(this, targetPiece);
		}
	}

	protected void RaiseThrowGraphic(Transform target)
	{
		if (OnThrowGraphic != null)
		{
			OnThrowGraphic(this, target);
		}
	}
}
