/*
 * Abstract base for UI buttons whose clicks go through InputManager instead of acting directly;
 * each subclass supplies Action. A click, or an Escape press on a back or pause button, calls
 * InputManager.RegisterInput. RegisterInput runs Action only when input is unlocked and every
 * restriction passes. The Button is cached in Awake, and the click listener is added in OnEnable
 * and removed in OnDisable. Start makes sure restrictions is not null, so a subclass that
 * overrides Start should call base.Start before adding to the list.
 */
using System.Collections.Generic;
using DebugTools;
using UnityEngine;
using UnityEngine.UI;
using ElmeNex.Core.Utils;
using ObnoNex.AppManager;
using ObnoNex.Menu.Loading;

[RequireComponent(typeof(Button))]
public abstract class GUIInput : MonoBehaviour
{
    private Button button;
    public abstract void Action();

    public List<InputManager.InputRestriction> restrictions;
    public bool isBackButton;
    public bool isPauseButton;

    /// <summary>
    /// Copied from isBackButton once in Awake, so changing isBackButton later has no effect on
    /// Escape handling.
    /// </summary>
    private bool checkBack;

    public void Awake()
    {
        button = gameObject.GetComponent<Button>();
        if (button == null)
        {
            Debugger.LogError("Button component not found in gameobject:" + gameObject.name);
        }
        if (isBackButton)
        {
            checkBack = true;
        }
    }

    public virtual void Start()
    {
        if (restrictions == null)
        {
            restrictions = new List<InputManager.InputRestriction>();
        }
    }

    public void OnEnable()
    {
        button.onClick.AddListener(OnClick);
    }

    public void OnDisable()
    {
        button.onClick.RemoveListener(OnClick);
    }

    private void OnClick()
    {
        // Clicks never call Action here; InputManager decides whether it runs.
        Singleton<InputManager>.Instance.RegisterInput(this);
    }

    private void Update()
    {
        // Escape is acted on only once the WindowManager exists and is initialized and ready, and
        // only while this button is interactable.
        if (checkBack && Input.GetKeyDown(KeyCode.Escape) && Singleton<WindowManager>.IsInstanceValid
            && Singleton<WindowManager>.Instance.Initialized && Singleton<WindowManager>.Instance.IsReady
            && button.interactable)
        {
            // Escape is ignored while a loading screen exists or the map's flow manager is
            // running.
            if (LoadingScreen.isInstanced() || (Singleton<ObnoNex.Maps.MapController>.IsInstanceValid
                && Singleton<ObnoNex.Maps.MapController>.Instance.flowManager.IsRunning)) return;

            if (!isPauseButton)
            {
                // In the droid bay with no map and no popup open, Escape opens the quit dialog
                // instead of firing this button.
                if (Singleton<DordaTo>.Instance.sceneManager.IsDroidBayLoaded
                    && !Singleton<DordaTo>.Instance.sceneManager.IsMapLoaded
                    && Singleton<WindowManager>.Instance.CurrentPopup == null)
                {
                    Singleton<WindowManager>.Instance.NavigateTo(WindowId.DialogPopup,
                        new WindowViewConfiguration(WindowContext.Dialog_QuitApp,
                            new List<object>()), NavigationActionPriority.ExecuteWhenReady);
                }
                else if (Singleton<WindowManager>.Instance.CurrentPopup != null)
                {
                    // If the open popup is the quit dialog, Escape closes it. Otherwise only a
                    // back button inside that popup fires, so buttons in windows beneath it stay
                    // inert.
                    if (Singleton<WindowManager>.Instance.CurrentPopup.WindowId == WindowId.DialogPopup &&
                        Singleton<WindowManager>.Instance.CurrentPopup.WindowViewConfigurator.Configuration.Context == WindowContext.Dialog_QuitApp)
                    {
                        Singleton<WindowManager>.Instance.ClosePopup(WindowId.DialogPopup, NavigationActionPriority.ExecuteIfReady);
                    }
                    else if (gameObject.transform.IsChildOf(Singleton<WindowManager>.Instance.CurrentPopup.GameObject.transform))
                    {
                        Singleton<InputManager>.Instance.RegisterInput(this);
                    }

                }
                else
                {
                    // With no popup open, only a back button under the current window responds.
                    if (gameObject.transform.IsChildOf(
                        Singleton<WindowManager>.Instance.CurrentWindow.GameObject.transform))
                    {
                        Singleton<InputManager>.Instance.RegisterInput(this);
                    }
                }
            }
            else if (Singleton<Match3Manager>.IsInstanceValid && ((object)Singleton<Match3Manager>.Instance.logic.fsm.GetCurrentState() == (object)Singleton<Match3Manager>.Instance.logic.playingGameState) && Singleton<WindowManager>.Instance.CurrentPopup == null)
            {
                // A pause button fires only while the match-3 state machine is in its playing
                // state and no popup is open. The state comparison is by reference.
                Singleton<InputManager>.Instance.RegisterInput(this);
            }
        }
    }
}
