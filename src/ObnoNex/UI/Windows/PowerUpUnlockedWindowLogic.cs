/*
 * Window logic for the power-up unlocked window, with two actions. PlayLevel loads the next level
 * through the tutorial level loader when progression exists for the current path. OpenPrelevel
 * closes the window and, once a window animation ends, opens the level info of the blackboard's
 * current level button. The handler is meant to run once: it unsubscribes itself first, and
 * OnDestroy unsubscribes again in case the window is destroyed before any animation ends.
 */
using DG.Tweening;
using ObnoNex.AppManager;
using ObnoNex.blackBoard;
using ObnoNex.Maps;
using ObnoNex.Maps.Bases.Abstract;
using UnityEngine;
using ElmeNex.Core.Utils;

namespace ObnoNex.UI.Windows
{
    public class PowerUpUnlockedWindowLogic : StarWarsWindowLogic
    {
        #region PUBLIC_VARIABLES
        public UITutorialLevelLoader levelLoader;
        #endregion

        #region UNITY_BEHAVIOUR
        void OnDestroy()
        {
            if (Singleton<WindowManager>.IsInstanceValid)
            {
                Singleton<WindowManager>.Instance.OnWindowAnimationEnd -= HandleWindowAnimationEnd;
            }
        }
        #endregion

        #region PUBLIC_METHODS
        public void PlayLevel()
        {
            // Progression is checked under the path drawer's object name and "coreMemories";
            // without it, nothing happens.
            if (Singleton<DordaTo>.Instance.memoryCard.GetProgression.ExistProgression(Singleton<MapController>.Instance.pathDrawer.name, "coreMemories"))
            {
                LoadLevel();
            }
        }

        public void OpenPrelevel()
        {
            // Subscribes before ExitButton starts the closing, so that the animation end which
            // follows reaches the handler.
            Singleton<WindowManager>.Instance.OnWindowAnimationEnd += HandleWindowAnimationEnd;
            ExitButton();
        }
        #endregion

        #region PRIVATE_METHODS
        void LoadLevel()
        {
            if (levelLoader != null)
            {
                levelLoader.LoadNextLevelDelayed(BlackBoard.DifficultEnum.Normal);
            }
        }

        void HandleWindowAnimationEnd(Window window, GUIAnimationContext animation)
        {
            // Unsubscribes first, so the handler reacts to a single animation end of any window.
            Singleton<WindowManager>.Instance.OnWindowAnimationEnd -= HandleWindowAnimationEnd;

            int levelNumber = Singleton<BlackBoard>.Instance.LevelNumber;

            AbstractLevelButton abstractLevelButton = Singleton<MapController>.Instance.pathDrawer.GetAbstractLevelButtonFromLevelIndex(levelNumber);

            if (abstractLevelButton != null)
            {
                abstractLevelButton.OpenButtonLevelInfo();
            }
        }
        #endregion
    }
}
