using System;
using System.Collections;
using System.Collections.Generic;
using ObnoNex.PowerUps.Abstract;
using UnityEngine;
using UnityEngine.UI;

namespace ObnoNex.UI
{
    /// <summary>
    /// The in-game HUD: one goal frame per objective the level's goals announce
    /// (AbstractWinCondition.OnCreateGoalInfo), the power-up buttons and their cancel button, the
    /// counters characters add, and the pause panel (the OptionsPopup in its in-game form).
    /// InitComponent lays it out for the level's goals, raises OnSWUiInitialized and shows it;
    /// each time it is shown OnGameUIPanelShowed is raised. When the free fall of a won level is
    /// over it hides and opens the win panel.
    /// </summary>
    public class GameUiController : MonoBehaviour
    {
        public static event Action OnSWUiInitialized;
        public static event Action OnGameUIPanelShowed;

        [Header("References")]
        public Camera uiCamera;
        public GameObject upperCanvas;
        public GameObject bottomCanvas;
        public Animator gameUiAnimator;
        public GameUiAudioLibrary audioLibrary;
        public ScoreSpawner scoreSpawner;

        [Header("Goals")]
        public RectTransform goalsContainer;
        public GoalFrame goalFramePrefab;

        [Header("Counters")]
        public RectTransform countersContainer;

        [Header("Power-ups")]
        public List<GameObject> powerUps = new List<GameObject>();
        public GameObject powerUpCancelButton;

        [HideInInspector]
        public List<GameObject> goalFrames = new List<GameObject>();

        private readonly List<object> powerUpsInputLockers = new List<object>();

        /// <summary>
        /// The goal frames, in the order they were created.
        /// </summary>
        public List<GameObject> goalsGameObjects
        {
            get { return goalFrames; }
        }

        public List<AbstractWinCondition> CurrentWinConditions { get; private set; }

        public bool isReady { get; private set; }

        #region Unity
        private void Awake()
        {
            CurrentWinConditions = new List<AbstractWinCondition>();
            if (uiCamera == null)
            {
                uiCamera = GetComponentInChildren<Camera>(true);
            }
            AbstractWinCondition.OnCreateGoalInfo += HandleOnCreateGoalInfo;
            CommonPowerUp.OnCommonPowerUpToggled += HandleOnCommonPowerUpToggled;
            AbstractPowerUp.OnCancelPowerUp += HandleOnPowerUpDone;
            AbstractPowerUp.OnLaunchedPowerUp += HandleOnPowerUpDone;
            Match3Logic.OnWinGame += HandleOnWinGame;
            Match3Logic.OnFreeFallFinished += HandleOnFreeFallFinished;
            PaymentsManager.OnVirtualItemAdded += HandleOnVirtualItemAdded;
        }

        private void OnDestroy()
        {
            AbstractWinCondition.OnCreateGoalInfo -= HandleOnCreateGoalInfo;
            CommonPowerUp.OnCommonPowerUpToggled -= HandleOnCommonPowerUpToggled;
            AbstractPowerUp.OnCancelPowerUp -= HandleOnPowerUpDone;
            AbstractPowerUp.OnLaunchedPowerUp -= HandleOnPowerUpDone;
            Match3Logic.OnWinGame -= HandleOnWinGame;
            Match3Logic.OnFreeFallFinished -= HandleOnFreeFallFinished;
            PaymentsManager.OnVirtualItemAdded -= HandleOnVirtualItemAdded;
            AbstractPowerUp.isPowerUpsInputEnabled = true;
        }
        #endregion

        #region Init
        /// <summary>
        /// Lays out the HUD for the level's goals (each goal announces its frames) and its power-ups,
        /// then shows it.
        /// </summary>
        public void InitComponent(List<AbstractWinCondition> winConditions)
        {
            for (int i = 0; i < goalFrames.Count; i++)
            {
                if (goalFrames[i] != null)
                {
                    Destroy(goalFrames[i]);
                }
            }
            goalFrames.Clear();
            CurrentWinConditions = winConditions ?? new List<AbstractWinCondition>();
            for (int i = 0; i < CurrentWinConditions.Count; i++)
            {
                if (CurrentWinConditions[i] != null)
                {
                    CurrentWinConditions[i].InitGoalInfo();
                }
            }

            for (int i = 0; i < powerUps.Count; i++)
            {
                AbstractPowerUp powerUp = powerUps[i] != null ? powerUps[i].GetComponent<AbstractPowerUp>() : null;
                if (powerUp != null)
                {
                    powerUp.InitComponent();
                }
            }
            HidePowerUpCancelButton();

            isReady = true;
            if (OnSWUiInitialized != null)
            {
                OnSWUiInitialized();
            }
            DoShowGameUI(true);
        }

        private void HandleOnCreateGoalInfo(AbstractWinCondition winCondition, Sprite thumbnail, string text, bool tilesWillFlyToUI, DestroyTilesPair pair)
        {
            if (goalFramePrefab == null || goalsContainer == null)
            {
                return;
            }
            GoalFrame frame = Instantiate(goalFramePrefab, goalsContainer);
            frame.name = "GoalFrame_" + goalFrames.Count;
            frame.InitComponent(winCondition, thumbnail, text, tilesWillFlyToUI, pair);
            goalFrames.Add(frame.gameObject);
        }

        public GameObject GetAppliedGoalFrameParent()
        {
            return goalsContainer != null ? goalsContainer.gameObject : null;
        }

        public UICounter CreateNewUICounter(UICounter counterPrefab)
        {
            if (counterPrefab == null)
            {
                return null;
            }
            Transform parent = countersContainer != null ? countersContainer : (upperCanvas != null ? upperCanvas.transform : transform);
            return Instantiate(counterPrefab, parent);
        }
        #endregion

        #region Show and hide
        public void DoShowGameUI(bool animated)
        {
            SetVisible(true, animated);
            if (OnGameUIPanelShowed != null)
            {
                OnGameUIPanelShowed();
            }
        }

        public void DoHideGameUI()
        {
            SetVisible(false, true);
        }

        private void SetVisible(bool visible, bool animated)
        {
            if (gameUiAnimator != null && animated)
            {
                gameUiAnimator.SetTrigger(visible ? "Show" : "Hide");
                return;
            }
            if (upperCanvas != null)
            {
                upperCanvas.SetActive(visible);
            }
            if (bottomCanvas != null)
            {
                bottomCanvas.SetActive(visible);
            }
        }

        /// <summary>
        /// Opens the pause panel, or closes it when it is open.
        /// </summary>
        public void TogglePausePanel()
        {
            WindowManager manager = ElmeNex.Core.Utils.Singleton<WindowManager>.Instance;
            if (manager.GetActiveWindow(WindowId.OptionsPopup) != null)
            {
                manager.ClosePopup(WindowId.OptionsPopup, NavigationActionPriority.ExecuteWhenReady);
            }
            else
            {
                manager.NavigateTo(WindowId.OptionsPopup, new WindowViewConfiguration(WindowContext.UI_Android, new List<object>()), NavigationActionPriority.ExecuteIfReady);
            }
        }

        public void HandleOnWinGame()
        {
            DeactivateAllPowerUps();
            HidePowerUpCancelButton();
        }

        /// <summary>
        /// Also called by the ending state when a level is won without free fall.
        /// </summary>
        public void HandleOnFreeFallFinished()
        {
            DoHideGameUI();
            StartCoroutine(ShowWinPanel());
        }

        /// <summary>
        /// The ending state records the win (progression, rewards) on the same call; the win panel
        /// opens the frame after, so it shows what was recorded.
        /// </summary>
        private IEnumerator ShowWinPanel()
        {
            yield return null;
            ElmeNex.Core.Utils.Singleton<WindowManager>.Instance.NavigateTo(WindowId.WinPopup, new WindowViewConfiguration(new List<object>()), NavigationActionPriority.ExecuteWhenReady);
        }
        #endregion

        #region Power-ups
        public int GetPowerUpGameObjectCount()
        {
            return powerUps.Count;
        }

        public GameObject GetPowerUpGameObject(int index)
        {
            return index >= 0 && index < powerUps.Count ? powerUps[index] : null;
        }

        public void CheckPowerUpStatus()
        {
            for (int i = 0; i < powerUps.Count; i++)
            {
                AbstractPowerUp powerUp = powerUps[i] != null ? powerUps[i].GetComponent<AbstractPowerUp>() : null;
                if (powerUp != null && powerUp.buttonGraphicSwaper != null)
                {
                    powerUp.UpdateUses();
                    powerUp.CheckPowerUpStatus();
                }
            }
        }

        public void ActivatePowerUp(int index, bool playAnimation)
        {
            SetPowerUpInteractable(index, true);
            if (playAnimation)
            {
                SetPowerUpTrigger(index, "Activate");
            }
        }

        public void DeactivatePowerUp(int index)
        {
            SetPowerUpInteractable(index, false);
        }

        public void ActivateAllPowerUps()
        {
            for (int i = 0; i < powerUps.Count; i++)
            {
                ActivatePowerUp(i, false);
            }
        }

        public void DeactivateAllPowerUps()
        {
            for (int i = 0; i < powerUps.Count; i++)
            {
                DeactivatePowerUp(i);
            }
        }

        /// <summary>
        /// Glows the button; quantity is the count it now shows (-1: unlimited), given to its
        /// Animator's "Quantity" parameter.
        /// </summary>
        public void PlayPowerUpGlowAnimation(int index, int quantity)
        {
            GameObject powerUp = GetPowerUpGameObject(index);
            Animator animator = powerUp != null ? powerUp.GetComponent<Animator>() : null;
            if (animator != null)
            {
                animator.SetInteger("Quantity", quantity);
                animator.SetTrigger("Glow");
            }
        }

        /// <summary>
        /// Power-up buttons take no input while anyone holds a lock.
        /// </summary>
        public void DisablePowerUpsInput(object locker)
        {
            if (!powerUpsInputLockers.Contains(locker))
            {
                powerUpsInputLockers.Add(locker);
            }
            AbstractPowerUp.isPowerUpsInputEnabled = false;
        }

        public void EnablePowerUpsInput(object locker)
        {
            powerUpsInputLockers.Remove(locker);
            AbstractPowerUp.isPowerUpsInputEnabled = powerUpsInputLockers.Count == 0;
        }

        public void ShowPowerUpCancelButton()
        {
            if (powerUpCancelButton != null)
            {
                powerUpCancelButton.SetActive(true);
            }
        }

        public void HidePowerUpCancelButton()
        {
            if (powerUpCancelButton != null)
            {
                powerUpCancelButton.SetActive(false);
            }
        }

        /// <summary>
        /// The cancel button: deselects the power-up in use.
        /// </summary>
        public void CancelPowerUp()
        {
            for (int i = 0; i < powerUps.Count; i++)
            {
                AbstractPowerUp powerUp = powerUps[i] != null ? powerUps[i].GetComponent<AbstractPowerUp>() : null;
                if (powerUp != null && powerUp.isSelected)
                {
                    powerUp.TogglePowerUp();
                    return;
                }
            }
        }

        /// <summary>
        /// A press that will select the power-up shows the button. The toggle is raised before the
        /// selection, and a tutorial's handler of it (subscribed later) may hide the button again.
        /// </summary>
        private void HandleOnCommonPowerUpToggled(CommonPowerUp powerUp)
        {
            if (!powerUp.isSelected)
            {
                ShowPowerUpCancelButton();
            }
        }

        private void HandleOnPowerUpDone(AbstractPowerUp powerUp)
        {
            HidePowerUpCancelButton();
        }

        /// <summary>
        /// A bought power-up shows its new count on its button.
        /// </summary>
        private void HandleOnVirtualItemAdded(VirtualItemData.VirtualItemIds itemId, int amount)
        {
            CheckPowerUpStatus();
        }

        private void SetPowerUpInteractable(int index, bool interactable)
        {
            GameObject powerUp = GetPowerUpGameObject(index);
            Button button = powerUp != null ? powerUp.GetComponent<Button>() : null;
            if (button != null)
            {
                button.interactable = interactable;
            }
        }

        private void SetPowerUpTrigger(int index, string trigger)
        {
            GameObject powerUp = GetPowerUpGameObject(index);
            Animator animator = powerUp != null ? powerUp.GetComponent<Animator>() : null;
            if (animator != null)
            {
                animator.SetTrigger(trigger);
            }
        }
        #endregion
    }
}
