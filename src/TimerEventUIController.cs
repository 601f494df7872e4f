/*
 * Shows the time left in the current event, refreshed once a second by a coroutine started in
 * Start and stopped in OnDestroy. With an event pass the count runs to the pass's expiry;
 * otherwise it runs to the end of the current interval. A null result hides the panel. Outside an
 * event, or with no current chapter, the panel keeps its last state.
 */
using System.Collections;
using System.Collections.Generic;
using Core.Json.Levels;
using ElmeNex.Core.Utils;
using ObnoNex.AppManager;
using UnityEngine;
using UnityEngine.UI;

public class TimerEventUIController : MonoBehaviour
{
	[SerializeField] 
	private GameObject panel;

	[SerializeField]
	private Text counter;

	private IEnumerator updateCounterEnumerator;

	private void Start()
	{
		updateCounterEnumerator = UpdateCounter();
		StartCoroutine(updateCounterEnumerator);
	}

	
	private void OnDestroy()
	{
		StopCoroutine(updateCounterEnumerator);
	}


	private IEnumerator UpdateCounter()
	{
		while (true)
		{
			UpdateCounterText();
			yield return new WaitForSeconds(1f);
		}
	}
	
	public void SetActive(bool active)
	{
		panel.gameObject.SetActive(active);
	}
	
	public void UpdateCounterText()
	{
		if(Singleton<DordaTo>.Instance.eventsController.InEvent)
		{
			EventChapter currentEvent = Singleton<DordaTo>.Instance.eventsController.CurrentEventChapter;
			if(currentEvent != null)
			{
				System.TimeSpan? timeLeft;
				timeLeft = default(System.TimeSpan?);
				if(!currentEvent.eventPass)
				{
					timeLeft = currentEvent.GetTimeUntilCurrentIntervalDeactivation(UnbiasedTime.Instance.Now());
				}
				else
				{
					timeLeft = currentEvent.GetTimeUntilPassExpires(Singleton<DordaTo>.Instance.eventsController.CurrentEventChapterName, UnbiasedTime.Instance.Now());
				}
				if(timeLeft != null)
				{
					// TotalSeconds is truncated, so 90.7 seconds are shown as 90.
					counter.text = Singleton<ObnoNex.Utils.StarWarsUtils>.Instance.GetPromotionStringFromSeconds((int)timeLeft.Value.TotalSeconds);
					if(!panel.gameObject.activeSelf)
					{
						SetActive(true);
					}
				}
				else
				{
					SetActive(false);
				}
			}
		}	
	}
}
