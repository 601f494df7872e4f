using System;
using UnityEngine;

/// <summary>
/// Sits on a power-up action prefab ("X Action") beside its AbstractPowerUpAction and announces
/// each completed use of that power-up (a use whose destroy effect was not cancelled).
/// </summary>
public class PowerUpEffect : MonoBehaviour
{
	public static event Action<PowerUpEffect> OnPUPUsed;

	/// <summary>
	/// Voice line played the first time the player uses this power-up.
	/// </summary>
	public string firstTimeC3POAudio;

	private AbstractPowerUpAction powerUpAction;

	private void Awake()
	{
		powerUpAction = GetComponent<AbstractPowerUpAction>();
		if (powerUpAction != null)
		{
			powerUpAction.OnActionComplete += HandleOnActionComplete;
		}
	}

	private void OnDestroy()
	{
		if (powerUpAction != null)
		{
			powerUpAction.OnActionComplete -= HandleOnActionComplete;
		}
	}

	private void HandleOnActionComplete()
	{
		if (powerUpAction.wasDestroyEffectCanceled)
		{
			return;
		}
		NotifyUsed();
	}

	/// <summary>
	/// Also callable by an action that completes without raising OnActionComplete.
	/// </summary>
	public void NotifyUsed()
	{
		if (OnPUPUsed != null)
		{
			OnPUPUsed(this);
		}
	}
}
