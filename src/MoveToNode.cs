/*
 * Flow step that always runs, moves the map camera to the fixed levelIndex set on the component,
 * and completes when the camera's auto move ends.
 */
using System;
using System.Collections;
using DG.Tweening;
using ElmeNex.Core.Utils;
using ObnoNex.Maps;
using UnityEngine.Events;

public class MoveToNode : FlowAction
{
	protected override void Init()
	{
	}

	protected override IEnumerator CheckCondition(Action<bool> hasToRun)
	{
		hasToRun(true);
		yield return null;
		yield break;
	}

	protected override void Action()
	{
		MovePathCameraBehaviour.OnAutoMovingEnded += this.OnAutomovingEnded;
		// Subscribed just before the tween starts; any auto move that ends completes this step.
		Singleton<MapController>.Instance.moveCameraBehaviour.StartAutoMoveTween(this.levelIndex, this.movingSpeed, true, Ease.InOutQuad);
	}

	private void OnAutomovingEnded(bool b)
	{
		MovePathCameraBehaviour.OnAutoMovingEnded -= this.OnAutomovingEnded;
		base.ActionCompleted();
	}

	public int levelIndex;

	public float movingSpeed = 0.5f;
}
