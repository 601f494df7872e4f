using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Plays its child items one after the other: each is started, waited for while it plays, then
/// destroyed (so its clean-up runs) before the next starts. Finished when the last one is.
/// </summary>
public class SequentialTutorialItem : AbstractTutorialItem
{
	/// <summary>
	/// The steps in order; empty takes the items on the direct children, in hierarchy order.
	/// </summary>
	public List<AbstractTutorialItem> tutorialItems = new List<AbstractTutorialItem>();

	private AbstractTutorialItem currentItem;
	private bool sequenceFinished;

	protected override void OnDestroy()
	{
		base.OnDestroy();
		StopAllCoroutines();
	}

	public override void PlayTutorial()
	{
		sequenceFinished = false;
		StartCoroutine(PlaySequence());
	}

	public override bool IsPlayingTutorial()
	{
		return !sequenceFinished;
	}

	public override void StopTutorial()
	{
		base.StopTutorial();
		StopAllCoroutines();
		if (currentItem != null)
		{
			currentItem.StopTutorial();
		}
		sequenceFinished = true;
	}

	public override bool ContainsItem(string id)
	{
		if (base.ContainsItem(id))
		{
			return true;
		}
		foreach (AbstractTutorialItem item in GetSteps())
		{
			if (item != null && item.ContainsItem(id))
			{
				return true;
			}
		}
		return false;
	}

	private IEnumerator PlaySequence()
	{
		List<AbstractTutorialItem> steps = GetSteps();
		for (int i = 0; i < steps.Count; i++)
		{
			currentItem = steps[i];
			if (currentItem == null)
			{
				continue;
			}

			currentItem.PlayTutorial();
			while (currentItem != null && !currentItem.IsStopped && currentItem.IsPlayingTutorial())
			{
				yield return null;
			}

			if (currentItem != null && currentItem.gameObject != gameObject)
			{
				Destroy(currentItem.gameObject);
			}
			currentItem = null;
			// The step's clean-up (OnDestroy) runs at the end of the frame, before the next starts.
			yield return null;
		}
		sequenceFinished = true;
	}

	private List<AbstractTutorialItem> GetSteps()
	{
		List<AbstractTutorialItem> steps = new List<AbstractTutorialItem>();
		if (tutorialItems != null && tutorialItems.Count > 0)
		{
			steps.AddRange(tutorialItems);
			return steps;
		}
		for (int i = 0; i < transform.childCount; i++)
		{
			steps.AddRange(transform.GetChild(i).GetComponents<AbstractTutorialItem>());
		}
		return steps;
	}
}
