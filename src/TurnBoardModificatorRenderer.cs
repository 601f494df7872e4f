/*
 * Shows the turn modificator on screen. It has a moves counter, created once SWGame's UI exists,
 * and a wall set up from the board's row range and step count. UpdateUI refreshes the counter
 * text, moves the counter down as rows are removed, passes on the block flag and plays the wall
 * animation when the board has changed.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using ObnoNex.Game.Match3Engine.GameFlow;
using ElmeNex.Core.Utils;
using ObnoNex.Utils;
using System;

public class TurnBoardModificatorRenderer : MonoBehaviour
{
	UICounterController uiController;
	WallController wallController;

	private int uiStepHeigh = 50;
	private int initialY = -200;

	private Vector3 uiPosition = new Vector3(0, 0, 0);

	public bool forcePosition = false;
	public float forceValue = 0f;

	public float currentValue;

	public void Init(int minRows, int maxRows, int steps, Action OnInitiated)
	{
		// StartCoroutine runs CreateUIAsync up to its first yield. If the UI already exists,
		// OnInitiated fires here, before wallController is assigned below.
		StartCoroutine(CreateUIAsync(OnInitiated));
		wallController = GetComponentInChildren<WallController>();
		wallController.ConfigWall(minRows, maxRows, steps);
		currentValue = wallController.GetCurrentValue();
	}

	private IEnumerator CreateUIAsync(Action OnInitiated)
	{
		while (SWGame.Instance.UI == null)
			yield return null;

		CreateUI();
		OnInitiated?.Invoke();
	}

	private void Update()
	{
		if (wallController != null)
		{
			currentValue = wallController.GetCurrentValue();
			if (forcePosition)
			{
				// forcePosition acts as a one-shot trigger. It is cleared before MoveTo, so each
				// time it is set, one move to forceValue is requested.
				forcePosition = false;
				wallController.MoveTo(forceValue);
			}
		}
	}

	void CreateUI()
	{
		uiPosition = new Vector3(0, initialY, 0);

		uiController = new UICounterController();
		uiController.Init("UICounter_Moves", null);
		uiController.SetPosition(uiPosition);
	}

	public void UpdateUI(int currentMoves, int currentRows, int currentCols, bool boardModified, bool block = false)
	{
		uiController.UpdateUICounter(currentMoves.ToString());
		UpdatePosition(currentRows, currentCols);
		uiController.BlockUI(block);
		if (boardModified)
			wallController.DoBoardAnim();
	}

	private void UpdatePosition(int currentRows, int currentCols)
	{
		// The counter drops 50 units for each removed row after the first. With 9 board rows and 6
		// current, rowsDiff is 3, giving y = -200 - 50*2 = -300. Zero or one removed row keeps y
		// at -200.
		int rowsDiff = (int)Match3Manager.Instance.boardData.numRows - currentRows;
		int colDiff = (int)Match3Manager.Instance.boardData.numColumns - currentCols;

		//	Calculamos el offset (para rows no usaremos el columns)
		this.uiPosition.y = this.initialY - (uiStepHeigh * Mathf.Max(rowsDiff - 1, 0));
		this.uiController.SetPosition(this.uiPosition);
	}
}
