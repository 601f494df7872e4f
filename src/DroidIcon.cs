/*
 * Shows the sprite of the first unlocked droid from a priority-ordered list on a SpriteRenderer, a
 * UI Image, or both. When autoSet is on, Start fills both targets, and each setter quietly does
 * nothing if its target is unassigned. BB8 counts as always unlocked. R2D2 unlocks only once
 * progression exists for "DeathStarI"/"coreMemories" and a level there has been finished. If no
 * listed droid is unlocked, the current sprite is left as it is.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using ObnoNex.Utils;
using ObnoNex.AppManager;

public class DroidIcon : MonoBehaviour
{
	public enum DroidReward
    {
        BB8,
        R2D2
    }

    public SpriteRenderer icon;
    public Image image;

    [Header("List populated in order by priority.")]
    public List<RewardIcon> droidsByPriority;
    public bool autoSet;

	// Use this for initialization
	void Start ()
    {
        if (autoSet)
        {
            SetIcon();
            SetImage();
        }
    }

    #region MONOBEHAVIOUR

    public void SetIcon()
    {
        if (icon == null)
        {
            return;
        }

        foreach(RewardIcon rewardIcon in droidsByPriority)
        {
            if(IsDroidUnLocked(rewardIcon.droid))
            {
                icon.sprite = rewardIcon.spriteIcon;
                break;
            }
        }
    }

    public void SetImage()
    {
        if (image == null)
        {
            return;
        }

        foreach (RewardIcon rewardIcon in droidsByPriority)
        {
            if (IsDroidUnLocked(rewardIcon.droid))
            {
                image.sprite = rewardIcon.spriteIcon;
                break;
            }
        }
    }

    protected static bool IsDroidUnLocked(DroidReward droid)
    {
        bool result = false;

        // Enum values with no case here keep the default of false.
        switch (droid)
        {
            case DroidReward.BB8:
                result = true;
                break;
            case DroidReward.R2D2:
                bool existProgression = DordaTo.Instance.memoryCard.planetProgression.ExistProgression("DeathStarI", "coreMemories");
                bool finishedRegularLevels = false;
                // The farthest-level query runs only when progression exists. A result of 0 or
                // more counts as finished, while a negative result keeps R2D2 locked.
                if (existProgression)
                {
                    finishedRegularLevels = DordaTo.Instance.memoryCard.planetProgression.FarthestLevelFinished("DeathStarI", "coreMemories") >= 0;
                }
                result = existProgression && finishedRegularLevels;
                break;
        }

        return result;
    }

    [System.Serializable]
    public class RewardIcon
    {
        public DroidReward droid;
        public Sprite spriteIcon;
	}

    #endregion
}
