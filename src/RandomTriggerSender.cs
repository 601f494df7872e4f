/*
 * Sets triggerName on the Animator again and again after random delays. The loop runs until the
 * object is destroyed.
 */
using UnityEngine;
using System.Collections;

public class RandomTriggerSender : MonoBehaviour 
{
	public Vector2	randomTime;
	public string	triggerName;

	public Animator MyAnimator;
	public bool		autoInit;

	void Start ()
	{
		if (autoInit)
		{
			Initialize (MyAnimator);
		}
	}

	public void Initialize (Animator _animator)
	{
		MyAnimator = _animator;
		StartCoroutine (LoopSendTrigger ());
	}

	protected void OnDestroy ()
	{
		StopAllCoroutines ();
	}

	IEnumerator LoopSendTrigger ()
	{
		while (true)
		{
			// The delay is a random value between randomTime.x and randomTime.y seconds; for
			// example, (2, 5) waits from 2 to 5 seconds.
			yield return new WaitForSeconds (Random.Range (randomTime.x, randomTime.y));
			
			// A missing Animator skips this trigger but keeps the loop running.
			if (MyAnimator != null)
			{
				MyAnimator.SetTrigger (triggerName);
			}
		}
	}
}
