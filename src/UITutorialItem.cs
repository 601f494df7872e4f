/*
 * The base informative tutorial popup. ExecuteLogicChain listens for window exit animations and,
 * if asked, waits for another open popup to close. It then opens tutorialPopUpId with a
 * UITutorialViewConfiguration built from the inspector fields, and may close it after
 * autoCloseTime. The item counts as playing until its own popup's exit animation ends. With
 * manageInputLocking, the map is locked while waiting and unlocked when the popup opens and
 * closes; OnDestroy always fully unlocks it.
 */
using System.Collections;
using System.Collections.Generic;
using ElmeNex.Core.Utils;
using ObnoNex.UI;
using ObnoNex.UI.PopUps;
using ObnoNex.UI.Windows;
using UnityEngine;

public class UITutorialItem : AbstractTutorialItem
{
    [Header("UI base config")]
    public string text;
    public string audioVO;
    /// <summary>
    /// Seconds before the popup closes itself; zero or any negative value, such as the default -1,
    /// turns auto-close off.
    /// </summary>
    public float autoCloseTime = -1f;
    /// <summary>
    /// Sent to the popup as hasContinueButton.
    /// </summary>
    public bool allowUserToClose = true;
    public WindowId tutorialPopUpId;
    /// <summary>
    /// When set, play is held back while a different popup is current.
    /// </summary>
    public bool waitForOtherPopUp = true;
    /// <summary>
    /// When false, this item leaves TutorialMapController locking alone, except for the unlock in
    /// OnDestroy.
    /// </summary>
    public bool manageInputLocking = true;

    [Header("Item config")]
    public string itemNameToShow;
    public string itembundle;

    [Header("Tutorial button config")]
    public bool activateTutorialButtonOnInit;
    public string tutorialButtonId;
    public int tutorialButtonIdIndex;
    public bool tutorialButtonIgnoreButtonAction;
    public bool tutorialButton_HasHandHelper;
    public Vector2 tutorialButton_HandOffsetPosition = Vector2.one;
    public float tutorialButton_HandRotation;

    /// <summary>
    /// Delay passed to the voice-over player along with audioVO.
    /// </summary>
    protected float audioDelay = 0.5f;

    bool tutorialFinished;
    private bool waitingForOtherPopup;

    protected override void OnDestroy()
    {
        base.OnDestroy();

        StopAllCoroutines();

        if (WindowManager.IsInstanceValid) { WindowManager.Instance.OnWindowAnimationEnd -= HandleWindowAnimationEnd; }
        if (TutorialMapController.IsInstanceValid) { TutorialMapController.Instance.UnlockMap(true); }
    }
    
    public override void PlayTutorial()
    {
        ExecuteLogicChain();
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

    protected void ExecuteLogicChain()
    {
        WindowManager.Instance.OnWindowAnimationEnd += HandleWindowAnimationEnd;

        if (waitForOtherPopUp)
        {
	        // Only a different popup causes waiting; if this item's own popup is already current,
	        // the chain goes ahead.
	        if (WindowManager.Instance.CurrentPopup != null && WindowManager.Instance.CurrentPopup.WindowId != tutorialPopUpId)
	        {
	            waitingForOtherPopup = true;
	        }
        }

        StartCoroutine(LogicChain());
    }

    IEnumerator LogicChain()
    {
        if (manageInputLocking)
        {
            TutorialMapController.Instance.LockMap();
        }

        // Waits, checking once per frame, until the window manager is initialized, so NavigateTo
        // is not called too early.
        while (!WindowManager.Instance.Initialized)
        {
            yield return new WaitForEndOfFrame();
        }

        // Cleared by HandleWindowAnimationEnd when any other window finishes its exit animation.
        while (waitingForOtherPopup)
        {
            yield return new WaitForEndOfFrame();
        }

        if (manageInputLocking)
        {
            // This partial unlock (false) runs when the popup opens; closing the popup later calls
            // UnlockMap(true).
            TutorialMapController.Instance.UnlockMap(false);
        }

        LaunchInformativePopUp();

        // The timer starts after navigation is requested, not after the popup is visible.
        if (autoCloseTime > 0)
        {
            yield return new WaitForSeconds(autoCloseTime);
			Debug.LogError("StopPopUp");
            StopPopup();
        }
    }

    protected void LaunchInformativePopUp()
    {
        UITutorialViewConfiguration popUpInfo = GeneratePopupInfo();
        List<object> views = new List<object>();
        views.Add(popUpInfo);

        if (!string.IsNullOrEmpty(audioVO))
        {
            ObnoNex.AppManager.DordaTo.Instance.c3POAudiosManager.PlayVO(audioVO, audioDelay); 
        }

        var viewConfig = new WindowViewConfiguration(views);      
        // The voice-over above is started before the popup is queued, so its delay counts from
        // this call.
        WindowManager.Instance.NavigateTo(tutorialPopUpId, viewConfig, NavigationActionPriority.ExecuteWhenReady);
    }

    protected virtual UITutorialViewConfiguration GeneratePopupInfo()
    {
        UITutorialViewConfiguration popUpInfo = new UITutorialViewConfiguration();
        popUpInfo.text = text;
        popUpInfo.hasContinueButton = allowUserToClose;
        // itemBundle is always a two-element array of item name, then bundle, even when both are
        // empty.
        popUpInfo.itemBundle = new string[]{ itemNameToShow, itembundle };
        // Tutorial button settings are copied only when an id is set; otherwise the config keeps
        // its own defaults.
        if (!string.IsNullOrEmpty(tutorialButtonId))
        {
            popUpInfo.activateTutorialButtonOnInit = activateTutorialButtonOnInit;
            popUpInfo.tutorialButtonId = tutorialButtonId;
            popUpInfo.tutorialButtonIdIndex = tutorialButtonIdIndex;
            popUpInfo.tutorialButtonIgnoreButtonAction = tutorialButtonIgnoreButtonAction;
            popUpInfo.tutorialButton_hasHandHelper = tutorialButton_HasHandHelper;
            popUpInfo.tutorialButton_handOffsetPosition = tutorialButton_HandOffsetPosition;
            popUpInfo.tutorialButton_handRotation = tutorialButton_HandRotation;
        }
        
        return popUpInfo;
    }

    protected void StopPopup()
    {
		// Only acts when this item's popup is the current one; if another popup is on top, or none
		// is open, nothing is closed.
		if (WindowManager.Instance.CurrentPopup != null && WindowManager.Instance.CurrentPopup.WindowId == tutorialPopUpId)
		{
            if (WindowManager.Instance.CurrentPopup.WindowLogic != null) 
            {
                (WindowManager.Instance.CurrentPopup.WindowLogic as TutorialPanelWindowLogic).Continue();

                if (manageInputLocking)
                {
                    TutorialMapController.Instance.UnlockMap(true);
                }
            }
            else
            {
                // The popup exists but its logic isn't attached yet, so closing is deferred until
                // it is.
                StartCoroutine (CloseWhenWindowReady ());
            }
		}
    }

    IEnumerator CloseWhenWindowReady ()
    {
        // Polled once per frame; the popup is expected to stay current while this waits.
        while (WindowManager.Instance.CurrentPopup.WindowLogic == null) 
        {
            yield return null;
        }

        (WindowManager.Instance.CurrentPopup.WindowLogic as TutorialPanelWindowLogic).Continue();

        if (manageInputLocking)
        {
            TutorialMapController.Instance.UnlockMap(true);
        }
    }

    private void HandleWindowAnimationEnd(Window window, GUIAnimationContext animation)
    {
        // The exit animation of this item's own popup finishes the tutorial and drops the
        // listener.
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
            // Any other window's exit clears the wait, even if it is not the popup that caused it.
            if (animation == GUIAnimationContext.Exit)
            {
                waitingForOtherPopup = false;
            }
        }
    }
}
