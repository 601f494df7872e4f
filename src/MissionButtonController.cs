using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using ElmeNex.Core.Utils;
using Core.Json.Missions;
using Core.Json.MissionsV2.CustomMissions;
using ObnoNex.AppManager;
using ObnoNex.Maps;
using ObnoNex.UI.PopUps;

/// <summary>
/// One mission in the missions popup: its description, XP, goal icon and progress bar. The bar
/// runs from the progress last shown to the current one and then asks for that progress to be
/// saved. Tapping a completed mission collects its rewards; tapping an active one takes the player
/// to a level of the map where it can be done (or to the running event).
/// </summary>
public class MissionButtonController : MonoBehaviour
{
    #region Events
    public static event Action<string> OnMissionButtonNeedsAnimationProgressSave;
    public static event Action<string> OnButtonPushed;
    public static event Action<string> OnEntryAnimationFinished;
    #endregion

    #region Inspector
    [Header("References")]
    public Text descriptionText;
    public Text xpText;
    public Text progressText;
    public Image progressBar;
    public Image progressGoalIconImage;
    public Image characterIcon;
    public GameObject activeContent;
    public GameObject completedContent;
    public Animator animator;

    [Header("Settings")]
    /// <summary>
    /// Progress-event button that sends the player to the running event.
    /// </summary>
    public bool goToEvent;
    public float entryAnimationTime = 0.5f;
    public float progressAnimationTime = 0.75f;

    [HideInInspector]
    public bool entryAnimAuto = true;
    [HideInInspector]
    public bool disableCollectReward;
    [HideInInspector]
    public bool hiddenAfterPopupOpened;
    #endregion

    #region Private Fields
    protected AbstractMission missionData;
    private bool entryAnimationDone;
    private bool progressAnimated;
    #endregion

    public string MissionId
    {
        get { return missionData != null ? missionData.id : null; }
    }

    #region Unity
    protected virtual void OnEnable()
    {
        if (hiddenAfterPopupOpened)
        {
            gameObject.SetActive(false);
            return;
        }
        if (entryAnimAuto && missionData != null && !entryAnimationDone)
        {
            ExecuteEntryAnimation();
        }
    }
    #endregion

    #region Public Methods
    /// <summary>
    /// Fills the button from the mission and marks the mission as seen in the popup.
    /// </summary>
    public virtual void Configure(AbstractMission mission, MissionsPopupConfigurator configurator)
    {
        missionData = mission;
        entryAnimationDone = false;
        progressAnimated = false;

        if (mission == null)
        {
            return;
        }

        if (descriptionText != null)
        {
            string description = mission.GetDescription();
            descriptionText.text = description ?? string.Empty;
        }
        if (xpText != null)
        {
            xpText.text = mission.XPObtained.ToString();
        }
        if (characterIcon != null && mission.Character != null && !string.IsNullOrEmpty(mission.Character.coinIcon)
            && DordaTo.Instance.atlasLoader != null)
        {
            characterIcon.sprite = DordaTo.Instance.atlasLoader.GetGameSpriteFromAtlas(mission.Character.coinIcon);
        }

        // A collect-tiles mission shows the tile to collect as its goal icon.
        MissionCollectTiles collectTiles = mission as MissionCollectTiles;
        if (progressGoalIconImage != null && collectTiles != null && collectTiles.tileTypesToCollect != null
            && collectTiles.tileTypesToCollect.Count > 0 && !string.IsNullOrEmpty(collectTiles.tileTypesToCollect[0].icon)
            && DordaTo.Instance.atlasLoader != null)
        {
            progressGoalIconImage.sprite = DordaTo.Instance.atlasLoader.GetGameSpriteFromAtlas(collectTiles.tileTypesToCollect[0].icon + ".png");
        }

        // The bar starts where it was last shown; the entry animation brings it to the current
        // progress.
        SetProgress(mission.GetPercentagePrevious());
        UpdateState();

        DordaTo.Instance.missionsManager.SetMissionAsAppearedInMissionsPopup(mission.id);

        if (entryAnimAuto && isActiveAndEnabled)
        {
            ExecuteEntryAnimation();
        }
    }

    public virtual void TapButton()
    {
        if (OnButtonPushed != null)
        {
            OnButtonPushed(MissionId);
        }

        if (missionData == null)
        {
            return;
        }

        if (goToEvent)
        {
            DordaTo.Instance.missionsManager.HideMissionsPopup();
            DordaTo.Instance.eventsController.GoToEventScene();
            return;
        }

        if (IsReadyToCollect())
        {
            if (disableCollectReward)
            {
                return;
            }
            ShowTapComplete();
            DordaTo.Instance.missionsManager.ExecuteRewardsSequenceForMissionId(missionData.id);
            return;
        }

        GoToMissionLevel();
    }

    /// <summary>
    /// Plays the entry animation, then runs the progress bar to the current progress.
    /// </summary>
    public void ExecuteEntryAnimation()
    {
        if (!isActiveAndEnabled)
        {
            return;
        }
        SetTrigger("Entry");
        StartCoroutine(EntryAnimationLogic());
    }

    /// <summary>
    /// Highlights the mission as ready to be collected.
    /// </summary>
    public void ShowAvailable()
    {
        UpdateState();
        SetTrigger("Available");
    }

    public void ShowTapComplete()
    {
        SetTrigger("TapComplete");
    }
    #endregion

    #region Private Methods
    private IEnumerator EntryAnimationLogic()
    {
        if (entryAnimationTime > 0f)
        {
            yield return new WaitForSeconds(entryAnimationTime);
        }
        entryAnimationDone = true;

        if (OnEntryAnimationFinished != null)
        {
            OnEntryAnimationFinished(MissionId);
        }

        yield return StartCoroutine(AnimateProgress());
    }

    private IEnumerator AnimateProgress()
    {
        if (missionData == null || progressAnimated)
        {
            yield break;
        }
        progressAnimated = true;

        float from = missionData.GetPercentagePrevious();
        float to = missionData.GetPercentageCompleted();
        if (!Mathf.Approximately(from, to))
        {
            float time = 0f;
            while (time < progressAnimationTime)
            {
                time += Time.deltaTime;
                SetProgress(Mathf.Lerp(from, to, progressAnimationTime > 0f ? time / progressAnimationTime : 1f));
                yield return null;
            }
        }
        SetProgress(to);
        UpdateState();

        // The progress now shown is kept as the starting point of the next time.
        if (OnMissionButtonNeedsAnimationProgressSave != null)
        {
            OnMissionButtonNeedsAnimationProgressSave(missionData.id);
        }
    }

    private void SetProgress(float percentage)
    {
        float clamped = Mathf.Clamp01(percentage);
        if (progressBar != null)
        {
            progressBar.fillAmount = clamped;
        }
        if (progressText != null)
        {
            progressText.text = Mathf.RoundToInt(clamped * 100f) + "%";
        }
    }

    private void UpdateState()
    {
        bool completed = IsReadyToCollect();
        if (activeContent != null)
        {
            activeContent.SetActive(!completed);
        }
        if (completedContent != null)
        {
            completedContent.SetActive(completed);
        }
    }

    private bool IsReadyToCollect()
    {
        return missionData != null && missionData.GetIsCompleted() && !missionData.GetIsCollected();
    }

    /// <summary>
    /// Moves the map to the first target level of the mission the player can reach (1-based level
    /// numbers; reachable means up to the level after the farthest one finished) and opens it.
    /// </summary>
    private void GoToMissionLevel()
    {
        List<int> levelNumbers = missionData.GetLevelNumbersToGoInMap();
        if (levelNumbers == null || levelNumbers.Count == 0 || !Singleton<MapController>.IsInstanceValid)
        {
            return;
        }

        MapController mapController = Singleton<MapController>.Instance;
        if (mapController.pathDrawer == null)
        {
            return;
        }

        string chapter = mapController.pathDrawer.name;
        int reachable = DordaTo.Instance.memoryCard.GetProgression.FarthestLevelFinished(chapter, DordaTo.CORE_MEMORY_KEY) + 2;
        int target = -1;
        for (int i = 0; i < levelNumbers.Count; i++)
        {
            int levelNumber = levelNumbers[i];
            if (levelNumber > 0 && levelNumber <= reachable && (target < 0 || levelNumber < target))
            {
                target = levelNumber;
            }
        }
        if (target < 0)
        {
            target = reachable;
        }

        DordaTo.Instance.missionsManager.HideMissionsPopup();
        int levelIndex = target - 1;
        mapController.MovingToNextLevel(levelIndex);
        mapController.moveCameraBehaviour.StartAutoMove(DordaTo.Instance.configuration.progression.GetNodeDistance(chapter, levelIndex), 1);
    }

    private void SetTrigger(string trigger)
    {
        if (animator != null && animator.isActiveAndEnabled)
        {
            animator.SetTrigger(trigger);
        }
    }
    #endregion
}
