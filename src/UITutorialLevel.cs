/*
 * A tutorial popup whose end leads into a set level. PlayTutorial shows tutorialPopUpId, first
 * waiting for any other current popup to finish its exit animation. The item counts as playing
 * until its own popup's exit animation ends. On destruction it writes chapter, level number, start
 * node, difficulty and level data into BlackBoard and saves the game. It then stops the listed
 * audio events and has levelLoader load the game scene after its delay.
 */
using System.Collections;
using System.Collections.Generic;
using System.Timers;
using Core.Json.Levels;
using ElmeNex.Core.Utils;
using ObnoNex.blackBoard;
using ObnoNex.DroidBay;
using ObnoNex.UI;
using ObnoNex.UI.PopUps;
using ObnoNex.UI.Windows;
using UnityEngine;

public class UITutorialLevel : AbstractTutorialItem
{
    public string text;
    public string audioVO;

    [Header("Level")]
    public string chapter;
	public string lastMapLoaded;
	public int levelNumber;
    public BlackBoard.DifficultEnum difficulty;

    public WindowId tutorialPopUpId;
    /// <summary>
    /// Zero or any negative value turns auto-close off.
    /// </summary>
    public float autoCloseTime = -1f;
    /// <summary>
    /// Sent to the popup as the second view entry.
    /// </summary>
    public bool allowUserToClose = true;
    public UITutorialLevelLoader levelLoader;
    public string[] stopAudioEvent;
    bool tutorialFinished;
    private bool waitingForOtherPopup;
    
    float audioDelay = 0.5f;

    protected override void OnDestroy()
    {
        base.OnDestroy();

        StopAllCoroutines();

        if (WindowManager.IsInstanceValid) { WindowManager.Instance.OnWindowAnimationEnd -= HandleWindowAnimationEnd; }

        // Level setup runs on destruction, so the level starts when this item is destroyed, not
        // when its popup closes.
        if (BlackBoard.IsInstanceValid)
        {
            BlackBoard.Instance.chapterName = chapter;
            ObnoNex.AppManager.DordaTo.Instance.memoryCard.user.SetCurrentMap(chapter);
            BlackBoard.Instance.LevelNumber = levelNumber;
            // The start node comes from the progression config for this chapter, not from
            // levelNumber.
            BlackBoard.Instance.LevelNumberToStart = ObnoNex.AppManager.DordaTo.Instance.configuration.progression.GetNodeNumberToStart(chapter);
            ObnoNex.AppManager.DordaTo.Instance.SaveGame();
            BlackBoard.Instance.difficulty = difficulty;
            // levelNumber is 1-based, so level 1 asks GetPlanetLevel for index 0.
            BlackBoard.Instance.Level = LevelDataController.GetPlanetLevel(ObnoNex.AppManager.DordaTo.Instance.gameLevels, chapter, levelNumber - 1);

            // Only this chapter and level 1 force the game-location sound assets to reload.
            if (chapter.Equals("Jakku Level 0") && levelNumber.Equals(1))
            {
                DroidBayFSM.Instance.ForceReloadSoundAssets(MasterSoundManager.SoundLocationType.GAME);
            }
        }

        // Each listed event gets a STOP, whether or not BlackBoard exists.
        if (stopAudioEvent != null && stopAudioEvent.Length > 0)
        {
            foreach (var audio in stopAudioEvent)
            {
                AudioEventsBroadcaster.SendAudioEvent(audio, MasterSoundManager.EventOption.STOP);
            }
        }

        // The scene load is requested even when BlackBoard is gone; levelLoader must be assigned.
        levelLoader.LoadSceneDelayed();
    }
    
    public override void PlayTutorial()
    {
        WindowManager.Instance.OnWindowAnimationEnd += HandleWindowAnimationEnd;

        // This item always waits for a different current popup; there is no flag to skip the wait.
        if (WindowManager.Instance.CurrentPopup != null && WindowManager.Instance.CurrentPopup.WindowId != tutorialPopUpId)
        {
            waitingForOtherPopup = true;
        }

        StartCoroutine(LogicChain());
    }

    public override void StopTutorial()
    {
        base.StopTutorial();
        StopPopup();
    }

    public override bool IsPlayingTutorial()
    {
        return !tutorialFinished;
    }

    IEnumerator LogicChain()
    {
        while (!WindowManager.Instance.Initialized)
        {
            yield return new WaitForEndOfFrame();
        }

        while (waitingForOtherPopup)
        {
            yield return new WaitForEndOfFrame();
        }

        LaunchInformativePopUp();

        if (autoCloseTime > 0)
        {
            yield return new WaitForSeconds(autoCloseTime);
            StopPopup();
        }
    }

    protected virtual void LaunchInformativePopUp()
    {
        List<object> views = new List<object>();
        // The popup reads its views by position: text, then the close flag, then a pair of empty
        // strings in the item slot.
        views.Add(text);
        views.Add(allowUserToClose);
        views.Add(new string[] { string.Empty, string.Empty });

        if (!string.IsNullOrEmpty(audioVO))
        {
            ObnoNex.AppManager.DordaTo.Instance.c3POAudiosManager.PlayVO(audioVO, audioDelay); 
        }

        var viewConfig = new WindowViewConfiguration(views);      
        // Uses ExecuteIfReady, where UITutorialItem uses ExecuteWhenReady.
        WindowManager.Instance.NavigateTo(tutorialPopUpId, viewConfig, NavigationActionPriority.ExecuteIfReady);
    }

    private void StopPopup()
    {
        // If the popup's logic isn't attached yet, nothing happens; there is no deferred close and
        // no map unlocking here.
        if (WindowManager.Instance.CurrentPopup != null && WindowManager.Instance.CurrentPopup.WindowId == tutorialPopUpId)
        {
            if (WindowManager.Instance.CurrentPopup.WindowLogic != null) 
            {
                (WindowManager.Instance.CurrentPopup.WindowLogic as TutorialPanelWindowLogic).Continue();       
            }
        }
    }

    private void HandleWindowAnimationEnd(Window window, GUIAnimationContext animation)
    {
        // Exit of this item's own popup ends it; exit of any other window clears the popup wait.
        if (window.WindowId == tutorialPopUpId)
        {
            if (animation == GUIAnimationContext.Exit)
            {
                if (WindowManager.IsInstanceValid) { WindowManager.Instance.OnWindowAnimationEnd -= HandleWindowAnimationEnd; }
                tutorialFinished = true;
            }
        }
        else
        {
            if (animation == GUIAnimationContext.Exit)
            {
                waitingForOtherPopup = false;
            }
        }
    }
}
