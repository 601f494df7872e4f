using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using ObnoNex.AppManager;
using SaveGame.Areas;

/// <summary>
/// Plays the tutorial items handed to it, one at a time and in arrival order: OnBeforePlayTutorialItem,
/// PlayTutorial, then it waits while the item plays; a finished item is saved as executed (its id,
/// and its group once no item of the group is left), OnStopTutorialItem is raised and the item is
/// destroyed. An item destroyed before finishing (the scene was left) is dropped unsaved, so it
/// runs again next time. OnStartRunningTutorials / OnFinishRunningTutorials frame each run; a
/// level load that queues no item raises OnFinishRunningTutorials alone.
/// Lives on DordaTo beside the TutorialsItemsGenerator.
/// </summary>
public class TutorialsManager : MonoBehaviour
{
	#region Events
	public static event Action<AbstractTutorialItem> OnBeforePlayTutorialItem;
	public static event Action<AbstractTutorialItem> OnStopTutorialItem;
	public static event Action OnStartRunningTutorials;
	public static event Action OnFinishRunningTutorials;
	#endregion

	/// <summary>
	/// Set by the TutorialsItemsGenerator when a level loads: the level has tutorial items.
	/// </summary>
	[HideInInspector]
	public bool currentLevelHasTutorials;

	private readonly List<AbstractTutorialItem> queue = new List<AbstractTutorialItem>();
	/// <summary>
	/// Group of the items finished in this session, by id: an item may stop its group from its
	/// clean-up, after it was finished.
	/// </summary>
	private readonly Dictionary<string, string> finishedItemGroups = new Dictionary<string, string>();
	private AbstractTutorialItem currentItem;
	private bool running;
	private bool initialized;
	private TutorialMapController initializedMapController;

	// Used when there is no save game (no memory card yet).
	private readonly List<string> executedItems = new List<string>();
	private readonly List<string> executedGroups = new List<string>();

	#region Properties
	/// <summary>
	/// Map launchers registered for this map visit and not thrown yet.
	/// </summary>
	public bool HasMapTutorialsToShow
	{
		get { return TutorialMapController.IsInstanceValid && TutorialMapController.Instance.HasMapLaunchersToThrow; }
	}

	private Tutorials SavedTutorials
	{
		get
		{
			if (DordaTo.IsInstanceValid && DordaTo.Instance.memoryCard != null)
			{
				return DordaTo.Instance.memoryCard.tutorials;
			}
			return null;
		}
	}
	#endregion

	#region MonoBehaviour
	private void OnDestroy()
	{
		TutorialMapController.OnActivateMapTutorial -= HandleOnActivateMapTutorial;
		Match3Logic.OnLevelLoaded -= HandleOnLevelLoaded;
		StopAllCoroutines();
	}
	#endregion

	#region Public
	public void InitComponent()
	{
		if (initialized)
		{
			return;
		}
		initialized = true;
		TutorialMapController.OnActivateMapTutorial += HandleOnActivateMapTutorial;
		Match3Logic.OnLevelLoaded += HandleOnLevelLoaded;
	}

	public bool IsPlayingTutorial()
	{
		return currentItem != null;
	}

	public bool HasBeenExecutedTutorialItem(string itemId)
	{
		if (string.IsNullOrEmpty(itemId))
		{
			return false;
		}
		Tutorials saved = SavedTutorials;
		return saved != null ? saved.IsExecutedTutorialItem(itemId) : executedItems.Contains(itemId);
	}

	public bool HasBeenExecutedTutorialGroup(string groupId)
	{
		if (string.IsNullOrEmpty(groupId))
		{
			return false;
		}
		Tutorials saved = SavedTutorials;
		return saved != null ? saved.IsExecutedTutorialGroup(groupId) : executedGroups.Contains(groupId);
	}

	/// <summary>
	/// Whether this item object, or an instance of this prefab, is queued or playing.
	/// </summary>
	public bool HasItemGameObject(GameObject itemObject)
	{
		if (itemObject == null)
		{
			return false;
		}
		string prefabName = AbstractTutorialItem.GetPrefabName(itemObject.name);
		foreach (AbstractTutorialItem item in AllItems())
		{
			if (item.gameObject == itemObject || AbstractTutorialItem.GetPrefabName(item.gameObject.name) == prefabName)
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Queues an item (once) and starts playing if nothing is running.
	/// </summary>
	public void AddTutorialItem(AbstractTutorialItem item)
	{
		if (item == null || item == currentItem || queue.Contains(item))
		{
			return;
		}
		queue.Add(item);
		if (!running && isActiveAndEnabled)
		{
			running = true;
			StartCoroutine(RunTutorials());
		}
	}

	/// <summary>
	/// Stops the item with this id (or the item holding it) and every item of its group: they count
	/// as executed.
	/// </summary>
	public void StopTutorialItem(string itemId)
	{
		string group = null;
		bool stopCurrent = false;
		if (currentItem != null && currentItem.ContainsItem(itemId))
		{
			group = currentItem.GroupId;
			stopCurrent = true;
		}
		else
		{
			AbstractTutorialItem queued = queue.Find(i => i != null && i.ContainsItem(itemId));
			if (queued != null)
			{
				group = queued.GroupId;
				queue.Remove(queued);
				FinishItem(queued);
			}
			else if (!string.IsNullOrEmpty(itemId))
			{
				finishedItemGroups.TryGetValue(itemId, out group);
			}
		}

		if (!string.IsNullOrEmpty(group))
		{
			if (currentItem != null && currentItem.GroupId == group)
			{
				stopCurrent = true;
			}
			for (int i = queue.Count - 1; i >= 0; i--)
			{
				AbstractTutorialItem item = queue[i];
				if (item != null && item.GroupId == group)
				{
					queue.RemoveAt(i);
					FinishItem(item);
				}
			}
		}

		if (stopCurrent && currentItem != null && !currentItem.IsStopped)
		{
			currentItem.StopTutorial();
		}
	}

	/// <summary>
	/// Throws the map launchers registered for this visit; OnFinishRunningTutorials follows once
	/// their items have run (at once when they queued none).
	/// </summary>
	public void ExecuteMapTutorials()
	{
		if (TutorialMapController.IsInstanceValid)
		{
			TutorialMapController.Instance.ExecuteMapTutorials();
		}
		if (!running)
		{
			StartCoroutine(FinishWithoutItems());
		}
	}
	#endregion

	#region Private
	/// <summary>
	/// Each map scene has its own TutorialMapController; it is made to follow the items played
	/// (lock and unlock the map) the first time its map flow asks for tutorials.
	/// </summary>
	private void HandleOnActivateMapTutorial()
	{
		if (!TutorialMapController.IsInstanceValid)
		{
			return;
		}
		TutorialMapController mapController = TutorialMapController.Instance;
		if (mapController != initializedMapController)
		{
			initializedMapController = mapController;
			mapController.InitComponent();
		}
	}

	/// <summary>
	/// A level whose load queued no item (it lists none, or all of them were played before) runs
	/// no tutorial: OnFinishRunningTutorials follows at once, as after a run.
	/// </summary>
	private void HandleOnLevelLoaded()
	{
		if (!running)
		{
			StartCoroutine(FinishWithoutItems());
		}
	}

	private IEnumerator RunTutorials()
	{
		running = true;
		// Lets every item of a just-instantiated prefab wake up first.
		yield return null;

		if (OnStartRunningTutorials != null)
		{
			OnStartRunningTutorials();
		}

		while (queue.Count > 0)
		{
			AbstractTutorialItem item = queue[0];
			queue.RemoveAt(0);
			if (item == null)
			{
				continue;
			}

			currentItem = item;
			if (OnBeforePlayTutorialItem != null)
			{
				OnBeforePlayTutorialItem(item);
			}
			if (item != null)
			{
				item.PlayTutorial();
			}
			while (item != null && !item.IsStopped && item.IsPlayingTutorial())
			{
				yield return null;
			}
			currentItem = null;

			if (item != null)
			{
				FinishItem(item);
			}
			// The finished item is destroyed at the end of the frame.
			yield return null;
		}

		running = false;
		if (OnFinishRunningTutorials != null)
		{
			OnFinishRunningTutorials();
		}
	}

	private IEnumerator FinishWithoutItems()
	{
		yield return null;
		if (!running && OnFinishRunningTutorials != null)
		{
			OnFinishRunningTutorials();
		}
	}

	private void FinishItem(AbstractTutorialItem item)
	{
		if (!item.IsStopped)
		{
			item.StopTutorial();
		}
		finishedItemGroups[item.ItemId] = item.GroupId;
		SaveExecuted(item);
		if (OnStopTutorialItem != null)
		{
			OnStopTutorialItem(item);
		}
		Destroy(item.gameObject);
	}

	private void SaveExecuted(AbstractTutorialItem item)
	{
		if (!item.saveAsExecuted)
		{
			return;
		}
		string group = item.GroupId;
		bool groupDone = !string.IsNullOrEmpty(group) && !queue.Exists(i => i != null && i != item && i.GroupId == group);

		Tutorials saved = SavedTutorials;
		if (saved != null)
		{
			saved.SetExecutedTutorialItem(item.ItemId);
			if (groupDone)
			{
				saved.SetExecutedTutorialGroup(group);
			}
			DordaTo.Instance.SaveGame();
		}
		else
		{
			if (!executedItems.Contains(item.ItemId))
			{
				executedItems.Add(item.ItemId);
			}
			if (groupDone && !executedGroups.Contains(group))
			{
				executedGroups.Add(group);
			}
		}
	}

	private IEnumerable<AbstractTutorialItem> AllItems()
	{
		if (currentItem != null)
		{
			yield return currentItem;
		}
		foreach (AbstractTutorialItem item in queue)
		{
			if (item != null)
			{
				yield return item;
			}
		}
	}
	#endregion
}
