/*
 * Subscribes to the static level-button click event for the component's lifetime and passes each
 * clicked level number to ManageLevelButtonClicked. Helper methods read and write a per-level
 * click count in PlayerPrefs under a key built from a fixed root and the level number.
 */
using UnityEngine;
using ObnoNex.Maps.Bases.Abstract;
using ObnoNex.AppManager;
using ElmeNex.Core.Utils;

[System.Serializable]
public class FTUEStepIdByLevelNumber 
{
	public int levelNumber;
	/// <summary>
	/// Stays 1 unless the inspector or serialized data sets another value.
	/// </summary>
	public int times = 1;
}

public class MapFTUEAnalyticsController : MonoBehaviour
{
	public FTUEStepIdByLevelNumber[] levelsButtonSteps;

	const string PP_ROOT_LEVEL_BUTTON_PUSHED_TIMES = "FTUELevelButtonPushedTimes";

	private void Awake()
	{
		AbstractLevelButton.OnButtonClicked += HandleOnButtonClicked;
	}

	private void OnDestroy()
	{
		AbstractLevelButton.OnButtonClicked -= HandleOnButtonClicked;
	}

	private void HandleOnButtonClicked (int levelNumber)
	{
		ManageLevelButtonClicked(levelNumber);
	}

	private void ManageLevelButtonClicked(int levelNumber)
	{
	}

	private int GetLevelButtonPushedTimes(int levelNumber)
	{
		// PlayerPrefs returns 0 for a level that has no saved count.
		return PlayerPrefs.GetInt(GetParamName(levelNumber));
	}

	private void SaveLevelButtonPushedTimes(int levelNumber, int times)
	{
		PlayerPrefs.SetInt(GetParamName(levelNumber), times);
	}

	private string GetParamName(int levelNumber)
	{
		// For level 3 the key is FTUELevelButtonPushedTimes_3.
		return PP_ROOT_LEVEL_BUTTON_PUSHED_TIMES + "_" + levelNumber.ToString();
	}

	private AnalyticsWrapperController GetAnalyticsController()
	{
		return Singleton<DordaTo>.Instance.analyticsController;
	}
}
