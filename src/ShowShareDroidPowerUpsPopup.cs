/*
 * Flow step that shows the share power-ups popup once per chapter, for chapters the settings
 * enable. Chapters already shown are kept in one PlayerPrefs string under
 * PP_PARAM_SHOWED_SHAREDROIDS_PARAM. Action records the chapter before it navigates to the popup,
 * and the step completes when that popup window is hidden. OnDestroy removes the hide handler only
 * if WindowManager still exists.
 */
using System.Collections;
using ElmeNex.Core.Utils;

using ObnoNex.AppManager;
using ObnoNex.UI.Windows;
using UnityEngine;

public class ShowShareDroidPowerUpsPopup : FlowAction
{
    private const string PP_PARAM_SHOWED_SHAREDROIDS_PARAM = "ShowedShareDroidChapters";
    private const string SEPARATOR = ";";
    
    
    private void OnDestroy()
    {
        if (Singleton<WindowManager>.IsInstanceValid)
        {
            Singleton<WindowManager>.Instance.OnWindowHidden -= HandleOnWindowHidden;
        }
    }


	protected override void Init()
	{
	}

	protected override IEnumerator CheckCondition(System.Action<bool> hasToRun)
	{
	    string currentChapterName = Singleton<DordaTo>.Instance.memoryCard.user.GetCurrentMap();
		hasToRun(Singleton<DordaTo>.Instance.configuration.settings.ShowShareDroids(currentChapterName ) && !ShowedShareDroids(currentChapterName));
		yield return null;
	}

	protected override void Action()
    {
        string currentChapterName = Singleton<DordaTo>.Instance.memoryCard.user.GetCurrentMap();
        SaveShowedShareDroids(currentChapterName);
        Singleton<WindowManager>.Instance.OnWindowHidden += HandleOnWindowHidden;
        Singleton<WindowManager>.Instance.NavigateTo(WindowId.SharePowerUpPopup, null, NavigationActionPriority.ExecuteWhenReady);
    }

    private void HandleOnWindowHidden(Window window)
    {
        if (window.WindowId == WindowId.SharePowerUpPopup)
        {
            Singleton<WindowManager>.Instance.OnWindowHidden -= HandleOnWindowHidden;
            ActionCompleted();
        }
    }


    private bool ShowedShareDroids(string chapterName)
    {
        var showedChapters = PlayerPrefs.GetString(PP_PARAM_SHOWED_SHAREDROIDS_PARAM);
        // No saved value means no chapter has been shown yet.
        if (string.IsNullOrEmpty(showedChapters)) return false;
        // This is a substring test on the saved text, not a split on the separator.
        return showedChapters.Contains(chapterName);
    }

    private void SaveShowedShareDroids(string chapterName)
    {
        var showedChapters = PlayerPrefs.GetString(PP_PARAM_SHOWED_SHAREDROIDS_PARAM);
        // The first chapter is stored on its own; each later one is appended and followed by the
        // separator.
        if (string.IsNullOrEmpty(showedChapters)) showedChapters = chapterName;
        else showedChapters = showedChapters + chapterName + SEPARATOR;

        PlayerPrefs.SetString(PP_PARAM_SHOWED_SHAREDROIDS_PARAM, showedChapters);
    }
}
