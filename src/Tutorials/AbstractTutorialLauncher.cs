using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Holds tutorial items back until something happens: the items on the launcher's object (or, when
/// there are none, on its direct children) are queued in the TutorialsManager by PlayTutorialItems.
/// Subclasses decide when to call it.
/// </summary>
public abstract class AbstractTutorialLauncher : MonoBehaviour
{
	/// <summary>
	/// The items to play; empty takes them from the launcher's object or its children.
	/// </summary>
	public List<AbstractTutorialItem> tutorialItems = new List<AbstractTutorialItem>();

	protected void PlayTutorialItems()
	{
		TutorialsManager tutorialsManager = GetTutorialManager();
		if (tutorialsManager == null)
		{
			Debug.LogError("[AbstractTutorialLauncher] No TutorialsManager to play the items of " + name);
			return;
		}

		foreach (AbstractTutorialItem item in GetItems())
		{
			if (item != null)
			{
				tutorialsManager.AddTutorialItem(item);
			}
		}
	}

	protected List<AbstractTutorialItem> GetItems()
	{
		List<AbstractTutorialItem> items = new List<AbstractTutorialItem>();
		if (tutorialItems != null && tutorialItems.Count > 0)
		{
			items.AddRange(tutorialItems);
			return items;
		}
		items.AddRange(GetComponents<AbstractTutorialItem>());
		if (items.Count == 0)
		{
			for (int i = 0; i < transform.childCount; i++)
			{
				items.AddRange(transform.GetChild(i).GetComponents<AbstractTutorialItem>());
			}
		}
		return items;
	}

	protected TutorialsManager GetTutorialManager()
	{
		if (ObnoNex.AppManager.DordaTo.IsInstanceValid && ObnoNex.AppManager.DordaTo.Instance.tutorialsManager != null)
		{
			return ObnoNex.AppManager.DordaTo.Instance.tutorialsManager;
		}
		return FindObjectOfType<TutorialsManager>();
	}
}
