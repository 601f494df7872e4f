/*
 * Speeds the game up while the player holds a finger down during free fall. Free-fall events are
 * subscribed in Awake; when free fall starts, finger input is subscribed, finger down eases
 * Time.timeScale toward maxSpeed and finger up eases it back to 1. When free fall finishes, input
 * is unsubscribed and the speed is reset, and OnDestroy removes both subscriptions.
 */
using UnityEngine;
using DG.Tweening;
using ElmeNex.Core.Utils;

public class SWFastForward : MonoBehaviour
{
	/// <summary>
	/// The target Time.timeScale while a finger is held.
	/// </summary>
	public float maxSpeed = 2f;
	/// <summary>
	/// Duration passed to each speed tween.
	/// </summary>
	public float tweenTime = 1f;

	void Awake()
	{
		SubscribeFreeFall();
	}

	void OnDestroy()
	{
		DesubscribeFreeFall();
		DesubscribeInput();
	}

	void SubscribeFreeFall()
	{
		Match3Logic.OnFreeFall += HandleOnFreeFall;
		Match3Logic.OnFreeFallFinished += HandleOnFreeFallFinished;
	}

	void DesubscribeFreeFall()
	{
		Match3Logic.OnFreeFall -= HandleOnFreeFall;
		Match3Logic.OnFreeFallFinished -= HandleOnFreeFallFinished;
	}

	void SubscribeInput()
	{
		Singleton<GeneraInputManager>.Instance.FingerDown += HandleOnFingerDown;
		Singleton<GeneraInputManager>.Instance.FingerUp += HandleOnFingerUp;
	}

	void DesubscribeInput()
	{
		// The input manager may already be gone during destruction, so it is touched only when
		// valid.
		if (Singleton<GeneraInputManager>.IsInstanceValid)
		{
			Singleton<GeneraInputManager>.Instance.FingerDown -= HandleOnFingerDown;
			Singleton<GeneraInputManager>.Instance.FingerUp -= HandleOnFingerUp;
		}
	}

	void HandleOnFreeFall()
	{
		SubscribeInput();
	}

	void HandleOnFreeFallFinished()
	{
		DesubscribeInput();
		ResetSpeed();
	}

	void HandleOnFingerDown(InputFingerEventArgs obj)
	{
		FullSpeed();
	}

	void HandleOnFingerUp(InputFingerEventArgs obj)
	{
		ResetSpeed();
	}

	void FullSpeed()
	{
		// Both tweens start from the current time scale, so releasing mid-tween eases back from
		// wherever the speed has reached.
		DOTween.To(() => Time.timeScale, x => Time.timeScale = x, maxSpeed, tweenTime).SetEase(Ease.InOutQuad);
	}

	void ResetSpeed()
	{
		DOTween.To(() => Time.timeScale, x => Time.timeScale = x, 1f, tweenTime).SetEase(Ease.InOutQuad);
	}
}
