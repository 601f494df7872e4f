/*
 * Chooses between the local and the cloud save text and hands the chosen text to onResult. Both
 * texts are deserialized into SWSlot objects through the memory card. A conflict exists when their
 * cloud save IDs or device IDs differ, or when the second file is dated later than the first.
 * Without a conflict, the local text wins if it is non-empty. With one, SolveConflict opens the
 * data conflict popup and polls each frame until HandleOnSelectedData records the player's choice.
 */
using System;
using System.Collections;
using DebugTools;
using ElmeNex.Core.Utils;
using SaveGame;
using SaveGame.Slots;
using ObnoNex.AppManager;
using ObnoNex.blackBoard;
using ObnoNex.UI.PopUps;
using ObnoNex.UI.Windows;
using UnityEngine;

public class SWCloudConflictSolver : IConflictSolver
{
	public SWCloudConflictSolver()
	{
		this.memoryCard = Singleton<DordaTo>.Instance.memoryCard;
		// logCloud is read once here, so changing the LogCloud debug option later does not affect
		// an existing instance.
		this.logCloud = Singleton<DebugController>.Instance.ShowLogs("LogCloud");
	}

	~SWCloudConflictSolver()
	{
		DataConflictPopupWindowLogic.OnSelectedData -= this.HandleOnSelectedData;
	}

	public bool HasConflict(string fileContent1, string fileContent2)
	{
		bool conflict = false;
		// The static flag is cleared first, so an empty or unreadable file leaves it false.
		SWCloudConflictSolver.conflictFound = false;
		SWSlot deserializedObjectFromFile = this.GetDeserializedObjectFromFile(fileContent1);
		SWSlot deserializedObjectFromFile2 = this.GetDeserializedObjectFromFile(fileContent2);
		// An empty side yields no slot, so that case is never treated as a conflict.
		if (deserializedObjectFromFile == null || deserializedObjectFromFile2 == null)
		{
			if (this.logCloud)
			{
				Debug.Log("[SWCloudConflictSolver] slot from local and cloud is null");
			}
			return false;
		}
		if (this.logCloud)
		{
			Debug.Log("[SWCloudConflictSolver] slots loaded");
		}
		if (deserializedObjectFromFile.saveGameCloudId != deserializedObjectFromFile2.saveGameCloudId)
		{
			conflict = true;
		}
		else if (deserializedObjectFromFile.deviceId != deserializedObjectFromFile2.deviceId)
		{
			conflict = true;
		}
		else
		{
			// Convert.ToDateTime parses with the current culture. Example: equal IDs with the
			// first at 10:00 and the second at 10:05 count as a conflict; the reverse order does
			// not.
			DateTime dateTime = Convert.ToDateTime(deserializedObjectFromFile.date);
			DateTime dateTime2 = Convert.ToDateTime(deserializedObjectFromFile2.date);
			if (dateTime2 > dateTime)
			{
				conflict = true;
			}
		}
		if (this.logCloud)
		{
			Debug.Log("[SWCloudConflictSolver] Has conflict? resut = " + conflict);
		}
		SWCloudConflictSolver.conflictFound = conflict;
		return conflict;
	}

	public IEnumerator SolveConflict(string localFileContent, string cloudFileContent, Action<string> onResult)
	{
		if (this.logCloud)
		{
			Debug.Log(string.Concat(new string[]
			{
				"[SWCloudConflictSolver] Solving conflict between \n file = ",
				localFileContent,
				". and file = ",
				cloudFileContent
			}));
		}
		// Unlocked before the decision, so this happens on both the popup path and the no-conflict
		// path.
		Singleton<BlackBoard>.Instance.UnlockEventSystem();
		if (!this.HasConflict(localFileContent, cloudFileContent))
		{
			if (this.logCloud)
			{
				Debug.Log("[SWCloudConflictSolver] There isn't conflict. fileSolved = " + cloudFileContent);
			}
			// The local text is kept unless it is null or empty; in that case the cloud text is
			// returned, even if it is empty too.
			string text = null;
			if (!string.IsNullOrEmpty(localFileContent))
			{
				text = localFileContent;
			}
			else
			{
				text = cloudFileContent;
			}
			if (onResult != null)
			{
				onResult(text);
			}
			yield break;
		}
		if (this.logCloud)
		{
			Debug.Log("[SWCloudConflictSolver] Has conflict.");
		}
		this.LaunchDataConflictPopup(localFileContent, cloudFileContent);
		// The coroutine does not finish until HandleOnSelectedData clears the flag.
		while (this.showingSolveConflictPopup)
		{
			yield return null;
		}
		// Any choice other than CLOUD, including the enum default, returns the local text.
		if (this.selectedType == SelectConflictType.CLOUD)
		{
			if (this.logCloud)
			{
				Debug.Log("[SWCloudConflictSolver] Conflict solved. selected = CLOUD");
			}
			if (onResult != null)
			{
				onResult(cloudFileContent);
			}
		}
		else
		{
			if (this.logCloud)
			{
				Debug.Log("[SWCloudConflictSolver] Conflict solved. selected = LOCAL");
			}
			if (onResult != null)
			{
				onResult(localFileContent);
			}
		}
		yield return null;
		yield break;
	}

	private SWSlot GetDeserializedObjectFromFile(string fileContent)
	{
		if (string.IsNullOrEmpty(fileContent))
		{
			return null;
		}
		return this.memoryCard.GetDeserializedSlotFromFileContent(fileContent);
	}

	private void LaunchDataConflictPopup(string fileContent1, string fileContent2)
	{
		if (string.IsNullOrEmpty(fileContent1) || string.IsNullOrEmpty(fileContent2))
		{
			if (this.logCloud)
			{
				Debug.LogWarning("[SWCloudConflictSolver] Error generating conflict popup");
			}
		}
		SWSlot deserializedObjectFromFile = this.GetDeserializedObjectFromFile(fileContent1);
		SWSlot deserializedObjectFromFile2 = this.GetDeserializedObjectFromFile(fileContent2);
		if (deserializedObjectFromFile == null || deserializedObjectFromFile2 == null)
		{
			if (this.logCloud)
			{
				Debug.LogWarning("[SWCloudConflictSolver] Error generating conflict popup");
			}
		}
		// The level shown is the summed finished count plus one; for example, a total of 8 is
		// shown as 9.
		DataConflictPopupInfo info = new DataConflictPopupInfo
		{
			localHardCoins = this.GetHardCoins(deserializedObjectFromFile),
			localLastLevel = this.GetFarthestLevelFinished(deserializedObjectFromFile) + 1,
			localDate = Convert.ToDateTime(deserializedObjectFromFile.date),
			cloudHardCoins = this.GetHardCoins(deserializedObjectFromFile2),
			cloudLastLevel = this.GetFarthestLevelFinished(deserializedObjectFromFile2) + 1,
			cloudDate = Convert.ToDateTime(deserializedObjectFromFile2.date)
		};
		WindowViewConfiguration configuration = new WindowViewConfiguration(new System.Collections.Generic.List<object>
		{
			info
		});
		if (this.logCloud)
		{
			Debug.LogWarning("[SWCloudConflictSolver] Show conflict popup");
		}
		// The flag and the subscription are set before navigating, so a selection made at any
		// later point is captured.
		this.showingSolveConflictPopup = true;
		DataConflictPopupWindowLogic.OnSelectedData += this.HandleOnSelectedData;
		Singleton<WindowManager>.Instance.NavigateTo(WindowId.DataConflictPopup, configuration, NavigationActionPriority.ExecuteWhenReady);
	}

	private void HandleOnSelectedData(SelectConflictType selectedType)
	{
		// Unsubscribing at once means only the first selection counts for this popup.
		DataConflictPopupWindowLogic.OnSelectedData -= this.HandleOnSelectedData;
		if (this.logCloud)
		{
			Debug.LogWarning("[SWCloudConflictSolver] Close conflict popup. selected = " + selectedType);
		}
		this.selectedType = selectedType;
		this.showingSolveConflictPopup = false;
	}

	/// <summary>
	/// Adds farthestLevelFinished + 1 for every planet slot outside one excluded chapter key,
	/// skipping sums that are not positive. Example: values 4, 2 and -1 give 5 + 3 = 8.
	/// </summary>
	private int GetFarthestLevelFinished(SWSlot slot)
	{
		if (slot == null)
		{
			return 0;
		}
		int total = 0;
		foreach (string text in slot.progression.Keys)
		{
			System.Collections.Generic.List<PlanetProgressionSlot> list = slot.progression[text];
			if (!(text == "Jakku Level 0"))
			{
				foreach (PlanetProgressionSlot planetProgressionSlot in list)
				{
					int levelsFinished = planetProgressionSlot.farthestLevelFinished + 1;
					if (levelsFinished > 0)
					{
						total += levelsFinished;
					}
					if (this.logCloud)
					{
						Debug.LogWarning("[SWCloudConflictSolver] Accumulated farthest level for " + text + " = " + total);
					}
				}
			}
		}
		if (this.logCloud)
		{
			Debug.LogWarning("[SWCloudConflictSolver] Total farthest level = " + (total + 1));
		}
		return total;
	}

	private int GetHardCoins(SWSlot slot)
	{
		if (slot == null)
		{
			return 0;
		}
		CurrencySlot currencies = slot.currencies;
		return currencies.hardCoins;
	}

	/// <summary>
	/// Result of the most recent HasConflict call on any instance.
	/// </summary>
	public static bool conflictFound;

	private const string LOG_CLOUD = "LogCloud";

	private SWMemoryCard memoryCard;

	private bool logCloud;

	private bool showingSolveConflictPopup;

	/// <summary>
	/// Holds the enum default until the popup reports a choice.
	/// </summary>
	public SelectConflictType selectedType;
}
