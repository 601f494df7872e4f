/*
 * Applies a sequence of board modifications driven by move counts. Each TurnBoardModificatorData
 * step names an action, the senses it applies in, the number of moves that must pass and how many
 * times it repeats. A MovesListener counts moves and, once the board is stable after enough moves,
 * calls HandleOnStableBoardMovesCompleted. That handler runs ModifyBoard, which applies the
 * current step, advances the sequence, rearms the listener with the next step's move count and
 * refreshes the renderer. When CanCompactRow returns false afterwards, the static
 * OnFullTurnModificator event fires.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using ElmeNex.Core.Utils;
using ObnoNex.Game.Match3Engine.GameFlow;
using ObnoNex.blackBoard;

[PriorizedStableBoard]
public class TurnBoardModificatorController : BoardModificatorController
{
	[Serializable]
	public class TurnBoardModificatorData
	{
		public BoardModificatorController.BoardModificatorAction modificator;
		/// <summary>
		/// The field defaults to 1, but the constructor's _loop defaults to 0, which repeats
		/// forever.
		/// </summary>
		public int loop = 1;  //  0=LOOP INFINITO. >0=Loop N veces
		public int loopCount = 0;
		public int numMovesToCompact = 1;
		public List<BoardModificatorController.BoardModificatorSense> compactorSenses = new List<BoardModificatorController.BoardModificatorSense>();

		public TurnBoardModificatorData() { }
		public TurnBoardModificatorData(int _numMovesToCompact, BoardModificatorController.BoardModificatorAction _modificator, List<BoardModificatorController.BoardModificatorSense> _compactorTypes, int _loop = 0)
		{
			numMovesToCompact = _numMovesToCompact;
			modificator = _modificator;
			compactorSenses = _compactorTypes;
			loop = _loop;
		}
		/// <summary>
		/// loop &lt;= 0 repeats forever. With loop 3, three firings take loopCount from 0 to 1 to
		/// 2, and the third returns false so the sequence advances. A step therefore runs loop
		/// times in total.
		/// </summary>
		public bool IsLoop()
		{
			return loop <= 0 || (loop > 0 && loopCount < loop - 1);
		}
	}

	public static Action OnFullTurnModificator;

	public List<TurnBoardModificatorData> compactorSequence = new List<TurnBoardModificatorData>();
	public bool loopSequence = false;
	private int sequenceIndex = 0;

	protected MovesListener movesListener;
	protected TurnBoardModificatorRenderer controllerRenderer;
	protected bool hasSteps;

	public override void InitComponent()
	{
		base.InitComponent();
		// The priority is looked up in the stable-board priority asset by this type's full name.
		// An existing MovesListener on the object is reused.
		EventPriority priority = Match3Manager.Instance.stableBoardPriorityAsset.GetPriority(GetType().ToString());

		movesListener = GetComponent<MovesListener>();
		if (movesListener == null)
			movesListener = gameObject.AddComponent<MovesListener>();
		movesListener.Init(priority, 1, true);
		movesListener.OnStableBoardMovesCompleted += HandleOnStableBoardMovesCompleted;
		movesListener.OnNewMove += HandleOnNewMove;
		SetCurrentMovesListener();

		controllerRenderer = FindObjectOfType<TurnBoardModificatorRenderer>();
		// The renderer calls UpdateRenderer once its UI has been created.
		if (controllerRenderer != null)
			controllerRenderer.Init(
				minRowsInBoard, CurrentRows, compactorSequence.Count,
				() => { UpdateRenderer(); }
			);
	}

	private void SetCurrentMovesListener()
	{
		if (IsValidSequence())
		{
			TurnBoardModificatorData step = GetCurrentStep();
			if (step != null)
				movesListener.SetMovesToEvent(step.numMovesToCompact);
		}
	}

	private void ManageNextSequence()
	{
		if (IsValidSequence())
		{
			TurnBoardModificatorData step = GetCurrentStep();
			if (step != null)
			{
				//  Comprobamos si la secuencia actual es un loop para actualizar su status interno
				if (step.IsLoop())
					step.loopCount++;
				else
				{
					//  Avanzamos hasta el siguiente paso
					sequenceIndex++;
					//  Comprobamos si estamos en el último paso de la secuencia y debemos repetirlo
					if (sequenceIndex >= compactorSequence.Count && loopSequence)
					{
						// Loop counters are reset so each step repeats its full count on the next
						// pass.
						foreach (TurnBoardModificatorData sequenceStep in compactorSequence)
							sequenceStep.loopCount = 0;
						sequenceIndex = 0;
					}
				}
			}
		}
	}

	protected void HandleOnStableBoardMovesCompleted(Action OnFinish)
	{
		ModifyBoard();
		OnFinish?.Invoke();
	}

	protected void HandleOnNewMove()
	{
		UpdateRenderer();
	}

	public void UpdateRenderer(bool boardModified = false)
	{
		if (controllerRenderer != null)
		{
			TurnBoardModificatorData step = GetCurrentStep();
			if (step != null)
			{
				// Pending moves can drop below zero but are shown as 0.
				int movesToCompact = Mathf.Max(0, movesListener.GetPendingMovesToEvent());
				bool block = !CanModifyCurrentStep();
				controllerRenderer.UpdateUI(movesToCompact, CurrentRows, CurrentCols, boardModified, block);
				hasSteps = true;
			}
			else
				controllerRenderer.UpdateUI(0, CurrentRows, CurrentCols, boardModified, true);
		}
	}

	protected bool ModifyBoard()
	{
		bool modified = false;

		if (IsValidSequence())
		{
			TurnBoardModificatorData currentStep = GetCurrentStep();
			// Every sense is applied, even after one succeeds. The result is true if any of them
			// modified the board.
			foreach (BoardModificatorController.BoardModificatorSense compactorType in currentStep.compactorSenses)
			{
				bool bModified = ModifyBoard(currentStep.modificator, compactorType);
				if (!modified)
					modified = bModified;
			}

		}

		// Advancing happens even when nothing changed, and it comes before rearming so the
		// listener gets the next step's move count.
		ManageNextSequence();
		SetCurrentMovesListener();

		UpdateRenderer(modified);

		if (!CanCompactRow())
			if (OnFullTurnModificator != null)
				OnFullTurnModificator();

		return modified;
	}

	public bool CanModifyCurrentStep()
	{
		// Returns false when there is no current step or its sense list is empty. Otherwise it
		// returns true only if every sense can be modified, stopping at the first that can't.
		bool canModify = false;
		TurnBoardModificatorData currentStep = GetCurrentStep();

		if (currentStep != null)
			foreach (BoardModificatorController.BoardModificatorSense compactorType in currentStep.compactorSenses)
			{
				canModify = CanModifyBoard(currentStep.modificator, compactorType);
				if (!canModify)
					break;
			}

		return canModify;
	}

	private bool IsValidSequence()
	{
		return
			compactorSequence != null &&
			compactorSequence.Count > 0 &&
			sequenceIndex < compactorSequence.Count;
	}

	public TurnBoardModificatorData GetCurrentStep()
	{
		return (IsValidSequence() ? compactorSequence[sequenceIndex] : null);
	}

	public void AddMoves(int _moves)
	{
		movesListener.AddMovesToEnvent(_moves);
	}

}
