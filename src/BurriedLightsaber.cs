/*
 * A buried symbol variant whose release shows a perspective lightsaber at the centre of the camera
 * view, holds it there, then fires animator triggers before play resumes. Unlike the base class it
 * sets no sprite, only the position and the two animators, which stay hidden until SetSymbol runs.
 * Release blocks tile input. A tween, a wait of timeInCenter and a wait of the gotoUIAnimation
 * length then lead to EndFlyAwayAndResumeGame, which re-enables input and raises the released
 * event.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using ElmeNex.Core.Utils;
using System.Resources;


public class BurriedLightsaber : BurriedSymbol 
{

	[Header ("LightSaber parameters")]
	public GameObject	lightSaberOrto;
	public GameObject	lightSaberPers;
	public ParticleSystem	lightSaberParticles;
	public AnimationClip	gotoUIAnimation;
	public Animator			boardAnimator;
	public Animator			overBoardAnimator;
	public float			timeTravelToCenter = 1.5f;
	public float			timeInCenter = 3f;

	public string lightSaberAudioOnRelease = "Tile_LightsaberMatched";
	public float delayToPlayLightsaberReleaseAudio = 2;

	protected override void Awake()
	{
		base.Awake();

		boardAnimator.gameObject.SetActive(false);
		overBoardAnimator.gameObject.SetActive(false);
	}

	protected override void SetSymbol(SymbolCreation symbolData)
	{
		SetPosition(symbolData);
		boardAnimator.gameObject.SetActive(true);
		overBoardAnimator.gameObject.SetActive(true);
	}

	/// <summary>
	/// Puts the over-board animator at the viewport centre (0.5, 0.5) while keeping its current
	/// distance from the camera, so its depth is unchanged.
	/// </summary>
	void LightsaberPositionOnCameraCenter()
	{
		float	distanceToCamera = Vector3.Distance(Singleton<ObnoNex.Game.Match3Engine.GameFlow.SWGame>.Instance.perspectiveCamera.transform.position, overBoardAnimator.gameObject.transform.position); 

		overBoardAnimator.gameObject.transform.position = Singleton<ObnoNex.Game.Match3Engine.GameFlow.SWGame>.Instance.perspectiveCamera.ViewportToWorldPoint(new Vector3(0.5f, 0.5f, distanceToCamera));
	}

	protected override void Release()
	{
		Debug.Log("ReleaseLightSaber");
		if(!string.IsNullOrEmpty(lightSaberAudioOnRelease))
		{
			AudioEventsBroadcaster.SendAudioEvent(lightSaberAudioOnRelease, delayToPlayLightsaberReleaseAudio ) ;
		}

		// Multiplying by 1.0 keeps the current scale, so the tween below changes nothing visually
		// and acts as a pause of timeTravelToCenter seconds before the coroutine starts.
		Vector3	boardFinalScale = overBoardAnimator.transform.localScale * 1.0f;
		
		LightsaberPositionOnCameraCenter();
		lightSaberOrto.SetActive(false);
		lightSaberPers.SetActive(true);
		lightSaberParticles.gameObject.SetActive(true);

		// Input is disabled with this symbol as the key, and EndFlyAwayAndResumeGame enables it
		// again with the same key.
		if(Singleton<Match3Manager>.IsInstanceValid && Singleton<Match3Manager>.Instance.tileSwitchInput != null)
			Singleton<Match3Manager>.Instance.tileSwitchInput.DisableInput(this);

		overBoardAnimator.transform.DOScale(boardFinalScale, timeTravelToCenter).SetEase(Ease.Linear).OnComplete(() => 
		{
			StartCoroutine(FlyAwayLightSaberToUI(overBoardAnimator.transform));
		});
	}

	IEnumerator FlyAwayLightSaberToUI(Transform _transform)
	{
		Debug.Log("FlyAwayLightSaberToUI TIME IN CENTER");
		yield return new WaitForSeconds(timeInCenter);
		Debug.Log("FlyAwayLightSaberToUI GO OUT");
		boardAnimator.SetTrigger("show");
		overBoardAnimator.SetTrigger("show");

		// The clip is only used for its length here. The show triggers above drive the animators.
		yield return new WaitForSeconds(gotoUIAnimation.length);
		Debug.Log("EndFlyAwayAndResumeGame");
		EndFlyAwayAndResumeGame();
	}

	/// <summary>
	/// Hides only the board animator, and the over-board animator stays active.
	/// </summary>
	protected override void Disable()
	{
		boardAnimator.gameObject.SetActive(false);
	}
}
