/*
 * Flow step that runs when the current event is completed, or when its chapter uses a pass that is
 * no longer valid at the current unbiased time. Once the window manager is ready and no popup is
 * open, it holds the assigned animator on its entry state and resets voice-over audio and event
 * progression. It then tweens the map camera to cameraDistanceAtReset. When the move ends, it
 * disables the listed objects, revalidates custom map actions, re-enables the path drawer and
 * completes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using ElmeNex.Core.Utils;
using ObnoNex.AppManager;
using ObnoNex.Maps;
using UnityEngine;
using UnityEngine.Events;

public class ResetAhsokaEvent : FlowAction
{
	protected override void Init()
	{
		this.voController = FindObjectOfType<VOAudioController>();
	}

	protected override IEnumerator CheckCondition(Action<bool> hasToRun)
	{
		hasToRun(Singleton<DordaTo>.Instance.eventsController.EventCompleted || (Singleton<DordaTo>.Instance.eventsController.CurrentEventChapter.eventPass && !Singleton<DordaTo>.Instance.eventsController.CurrentEventChapter.IsPassValid(Singleton<DordaTo>.Instance.eventsController.CurrentEventChapterName, UnbiasedTime.Instance.Now())));
		yield return null;
		yield break;
	}

	protected override void Action()
	{
		base.StartCoroutine(this.WaitForNoRewards());
	}

	private IEnumerator WaitForNoRewards()
	{
		// Waits frame by frame so the reset does not start while a popup is still showing.
		yield return new WaitUntil(() => Singleton<WindowManager>.Instance.IsReady && Singleton<WindowManager>.Instance.CurrentPopup == null);
		if (this.ahsokaAnimator != null)
		{
			this.ahsokaAnimator.Play("Enter_01");
			// A speed of 0.0001 keeps the state near its first frame.
			this.ahsokaAnimator.speed = 0.0001f;
		}
		this.voController.ResetVOAudios();
		Singleton<DordaTo>.Instance.eventsController.ResetEventProgressionToEventComplete();
		MovePathCameraBehaviour.OnAutoMovingEnded += this.OnAutomovingEnded;
		Singleton<MapController>.Instance.moveCameraBehaviour.StartAutoMoveTween(this.cameraDistanceAtReset, this.movingSpeed, true, Ease.InOutQuad);
		yield break;
	}

	private void OnAutomovingEnded(bool obj)
	{
		foreach (GameObject gameObject in this.goToDisable)
		{
			gameObject.SetActive(false);
		}
		if (Singleton<MapController>.IsInstanceValid)
		{
			Singleton<MapController>.Instance.customActionEnterMapListener.ValidateCustomActions();
		}
		MovePathCameraBehaviour.OnAutoMovingEnded -= this.OnAutomovingEnded;
		Singleton<MapController>.Instance.pathDrawer.SetPathDrawerActive(true);
		base.ActionCompleted();
	}

	public Animator ahsokaAnimator;

	private VOAudioController voController;

	public float cameraDistanceAtReset = 1f;

	public float movingSpeed = 6f;

	public List<GameObject> goToDisable = new List<GameObject>();
}
