using System;
using System.Collections;
using System.Collections.Generic;
using ElmeNex.Core.Utils;
using ObnoNex.AppManager;
using ObnoNex.Maps;
using ObnoNex.Maps.Bases.Abstract;
using UnityEngine;

/// <summary>
/// The path of a map: its level buttons (the numbered grandchildren of this object, which is
/// named after the chapter) and the line that joins them. InitPath sets every button up from the
/// saved progression, marks the level to play as active and draws the line; the line animation
/// opens the newly reached level and then raises OnLineAnimationEnded.
/// </summary>
public abstract class AbstractPathDrawer : MonoBehaviour
{
    #region EVENTS
    public static event Action OnLevelButtonsReady;
    public static event Action OnLineAnimationEnded;
    #endregion

    #region INSPECTOR MEMBERS
    [Header("References")]
    public AbstractLineRenderer lineRenderer;

    [Header("Settings")]
    public WindowId levelInfoPopup = WindowId.LevelInfoPopup;
    #endregion

    #region MEMBERS
    /// <summary>
    /// Number of levels of the chapters before this one; the level numbers shown add it.
    /// </summary>
    [HideInInspector]
    public int nodeNumberToStart;

    protected List<AbstractLevelButton> levelButtons = new List<AbstractLevelButton>();
    private bool buttonsInitialized = false;
    private bool isAnimatingLine = false;
    #endregion

    #region PROPERTIES

    public int LevelCount
    {
        get { return levelButtons.Count; }
    }

    /// <summary>
    /// The farthest level finished of this chapter (zero-based, -1 when none).
    /// </summary>
    public abstract int FarthestLevelFinished { get; }
    #endregion

    #region LIFECYCLE METHODS
    protected virtual void OnDestroy()
    {
        if (lineRenderer != null)
        {
            lineRenderer.OnAnimationCompleted -= HandleOnLineAnimationCompleted;
        }
    }
    #endregion

    #region PUBLIC methods
    /// <summary>
    /// Sets the path up; a second call only configures the buttons again.
    /// </summary>
    public void InitPath()
    {
        nodeNumberToStart = Singleton<DordaTo>.Instance.configuration.progression.GetNodeNumberToStart(name);

        if (!buttonsInitialized)
        {
            CollectButtons();
            foreach (AbstractLevelButton button in levelButtons)
            {
                button.InitComponent(GetPopupId(button));
            }
            if (lineRenderer == null)
            {
                lineRenderer = GetComponentInChildren<AbstractLineRenderer>();
            }
            if (lineRenderer != null)
            {
                lineRenderer.OnAnimationCompleted += HandleOnLineAnimationCompleted;
                if (!lineRenderer.Initialized)
                {
                    lineRenderer.Init();
                }
            }
            buttonsInitialized = true;
        }

        ConfigureButtons();

        if (OnLevelButtonsReady != null)
        {
            OnLevelButtonsReady();
        }
    }

    /// <summary>
    /// Starts the buttons' distance scaling, which makes them show.
    /// </summary>
    public void InitNodes()
    {
        foreach (AbstractLevelButton button in levelButtons)
        {
            button.InitNode();
        }
    }

    /// <summary>
    /// The button of the zero-based level index, or null.
    /// </summary>
    public AbstractLevelButton GetAbstractLevelButtonFromLevelIndex(int levelIndex)
    {
        for (int i = 0; i < levelButtons.Count; i++)
        {
            if (levelButtons[i] != null && levelButtons[i].levelNumber == levelIndex + 1)
            {
                return levelButtons[i];
            }
        }
        return null;
    }

    public void SetPathDrawerActive(bool active)
    {
        foreach (Transform child in transform)
        {
            child.gameObject.SetActive(active);
        }
    }

    /// <summary>
    /// Reads the progression again (after a reset of the event, for example) and sets every
    /// button and the line up from it.
    /// </summary>
    public virtual void UpdatePathStatus(bool isNewVariation = false)
    {
        if (!buttonsInitialized)
        {
            InitPath();
            return;
        }
        foreach (AbstractLevelButton button in levelButtons)
        {
            if (button.IsActive)
            {
                button.IsActive = false;
            }
            button.IsVisible = true;
            button.IsUnlocked = false;
            button.SetNumberOfStars(0, false);
        }
        ConfigureButtons();
    }

    /// <summary>
    /// Opens the level reached by the last win and animates the line up to it; when the line
    /// ends, that level becomes the active one and OnLineAnimationEnded is raised.
    /// </summary>
    public void StartPathLineAnimation()
    {
        if (isAnimatingLine)
        {
            return;
        }
        isAnimatingLine = true;
        PrepareLineAnimation();

        int reached = 0;
        foreach (AbstractLevelButton button in levelButtons)
        {
            if (button.IsUnlocked || button.IsActive)
            {
                reached++;
            }
        }
        if (lineRenderer != null && reached >= 2)
        {
            lineRenderer.StartLineAnimation(levelButtons);
        }
        else
        {
            StartCoroutine(CompleteLineAnimationNextFrame());
        }
    }
    #endregion

    #region PROTECTED methods
    /// <summary>
    /// The window a button opens; every button of the path opens the path's level info popup.
    /// </summary>
    protected virtual WindowId GetPopupId(AbstractLevelButton button)
    {
        return levelInfoPopup;
    }

    /// <summary>
    /// Reads the chapter's progression data the buttons need (gates, date ranges...).
    /// </summary>
    protected abstract void UpdateProgressionData();

    /// <summary>
    /// Rules of the path over the buttons' own configuration.
    /// </summary>
    protected virtual void AfterButtonsConfigured()
    {
    }

    /// <summary>
    /// Unlocks the level that the line animation is about to reach.
    /// </summary>
    protected abstract void PrepareLineAnimation();

    /// <summary>
    /// The zero-based index of the level to play now.
    /// </summary>
    protected virtual int CurrentLevelIndex
    {
        get { return Mathf.Clamp(FarthestLevelFinished + 1, 0, Mathf.Max(0, levelButtons.Count - 1)); }
    }

    protected void ConfigureButtons()
    {
        UpdateProgressionData();
        foreach (AbstractLevelButton button in levelButtons)
        {
            button.ConfigureButton();
        }
        AfterButtonsConfigured();
        // After a win on the farthest level, the line animation opens the next level.
        if (!IsLineAnimationExpected())
        {
            ActivateCurrentLevel();
        }
        DrawLine();
    }

    /// <summary>
    /// The level to play is the only active one, when it is open.
    /// </summary>
    protected void ActivateCurrentLevel()
    {
        AbstractLevelButton current = GetAbstractLevelButtonFromLevelIndex(CurrentLevelIndex);
        foreach (AbstractLevelButton button in levelButtons)
        {
            if (button != current && button.IsActive)
            {
                button.IsActive = false;
            }
        }
        if (current != null && current.IsUnlocked && !current.IsActive)
        {
            current.IsActive = true;
        }
    }

    protected void DrawLine()
    {
        if (lineRenderer != null)
        {
            lineRenderer.DrawOrUpdatePathLine(levelButtons);
        }
    }

    protected static bool IsLineAnimationExpected()
    {
        if (!Singleton<MapController>.IsInstanceValid)
        {
            return false;
        }
        MapController mapController = Singleton<MapController>.Instance;
        return mapController.cameFromGameBlackBoardCached && mapController.isWinBlackboardCached && mapController.isFarthestLevelBlackBoardCached;
    }
    #endregion

    #region PRIVATE methods
    /// <summary>
    /// The numbered buttons under this path, by level number.
    /// </summary>
    private void CollectButtons()
    {
        levelButtons.Clear();
        foreach (AbstractLevelButton button in GetComponentsInChildren<AbstractLevelButton>(true))
        {
            int number;
            if (int.TryParse(button.name, out number))
            {
                levelButtons.Add(button);
            }
        }
        levelButtons.Sort((a, b) => a.levelNumber.CompareTo(b.levelNumber));
    }

    private IEnumerator CompleteLineAnimationNextFrame()
    {
        yield return null;
        HandleOnLineAnimationCompleted();
    }

    private void HandleOnLineAnimationCompleted()
    {
        if (!isAnimatingLine)
        {
            return;
        }
        isAnimatingLine = false;
        ActivateCurrentLevel();
        DrawLine();
        if (OnLineAnimationEnded != null)
        {
            OnLineAnimationEnded();
        }
    }
    #endregion
}
