using UnityEngine;
using ObnoNex.AppManager;

/// <summary>
/// One step of a tutorial. A tutorial prefab has an item on its root: a root item that is not
/// owned by a launcher hands itself to the TutorialsManager on Awake, which plays the queued items
/// one after the other (PlayTutorial, then waits while IsPlayingTutorial), records them as executed
/// and destroys them. Items below another item (SequentialTutorialItem) are played by that item;
/// items owned by an AbstractTutorialLauncher wait until the launcher plays them.
/// </summary>
public abstract class AbstractTutorialItem : MonoBehaviour
{
	[Header("Tutorial item")]
	/// <summary>
	/// Id saved when the item has run; empty uses the prefab name.
	/// </summary>
	public string itemId = string.Empty;

	/// <summary>
	/// Items sharing a group run (and are stopped) together; once the group has run, none of its
	/// items is generated again. Empty uses the parent item's group.
	/// </summary>
	public string groupId = string.Empty;

	/// <summary>
	/// False for items that may run again: they are never saved as executed.
	/// </summary>
	public bool saveAsExecuted = true;

	private bool stopped;

	public AbstractTutorialItem()
	{
	}

	#region Properties
	public string ItemId
	{
		get
		{
			if (!string.IsNullOrEmpty(itemId))
			{
				return itemId;
			}
			return GetPrefabName(gameObject.name);
		}
	}

	/// <summary>
	/// The item's group, or the group of the item above it.
	/// </summary>
	public string GroupId
	{
		get
		{
			if (!string.IsNullOrEmpty(groupId))
			{
				return groupId;
			}
			AbstractTutorialItem parentItem = ParentItem;
			return parentItem != null ? parentItem.GroupId : string.Empty;
		}
	}

	/// <summary>
	/// The item that plays this one (an item on a parent object), or null for a root item.
	/// </summary>
	public AbstractTutorialItem ParentItem
	{
		get
		{
			return transform.parent != null ? transform.parent.GetComponentInParent<AbstractTutorialItem>() : null;
		}
	}

	/// <summary>
	/// True once StopTutorial has been called: the item counts as finished.
	/// </summary>
	public bool IsStopped
	{
		get { return stopped; }
	}
	#endregion

	#region MonoBehaviour
	protected virtual void Awake()
	{
		if (ParentItem != null || GetComponentInParent<AbstractTutorialLauncher>() != null)
		{
			return;
		}

		TutorialsManager tutorialsManager = GetTutorialManager();
		if (tutorialsManager != null)
		{
			tutorialsManager.AddTutorialItem(this);
		}
	}

	protected virtual void OnDestroy()
	{
	}
	#endregion

	#region Public
	/// <summary>
	/// Starts the item. Items finish on their own: IsPlayingTutorial turns false.
	/// </summary>
	public abstract void PlayTutorial();

	public abstract bool IsPlayingTutorial();

	/// <summary>
	/// Ends the item before it finished (its group was stopped).
	/// </summary>
	public virtual void StopTutorial()
	{
		stopped = true;
	}

	/// <summary>
	/// Whether the item (or one below it) has this id.
	/// </summary>
	public virtual bool ContainsItem(string id)
	{
		return ItemId == id;
	}
	#endregion

	#region Protected
	protected TutorialsManager GetTutorialManager()
	{
		if (DordaTo.IsInstanceValid && DordaTo.Instance.tutorialsManager != null)
		{
			return DordaTo.Instance.tutorialsManager;
		}
		return FindObjectOfType<TutorialsManager>();
	}
	#endregion

	public static string GetPrefabName(string objectName)
	{
		return string.IsNullOrEmpty(objectName) ? string.Empty : objectName.Replace("(Clone)", string.Empty).Trim();
	}
}
