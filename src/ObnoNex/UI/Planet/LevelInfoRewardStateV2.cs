/*
 * Builds a row of reward entries for one tier inside a container, putting a separator between
 * neighbouring entries, and keeps every created object so the next Configure can destroy it. Icons
 * are loaded from the UI atlas, and locked tiers use a "_BN" variant of each icon. Refresh,
 * whether called from outside or once from the first Update, starts a coroutine that marks the
 * container's layout dirty every frame for a fixed time, so layout groups settle after entries are
 * added. Exit sends an Exit trigger to the tracked animators.
 */
using System.Collections;
using System.Collections.Generic;
using ElmeNex.Core.Utils;
using ObnoNex.AppManager;
using UnityEngine;
using UnityEngine.UI;

namespace ObnoNex.UI.Planet
{
    public class LevelInfoRewardStateV2 : MonoBehaviour
    {
        [Header("References")]
        [Space(5)]
        public RectTransform rewardInfoContainer;
        public RewardInfo rewardInfoPrefab;
        public GameObject separatorPrefab;

        private List<Animator> animators;
        private Dictionary<Animator, string> animatorStates;

        /// <summary>
        /// Makes Update call Refresh only once; nothing shown here resets it.
        /// </summary>
        bool refreshedUi = false;

        private List<GameObject> rewardsInstances = new List<GameObject>();
        /// <summary>
        /// Duration in seconds of the layout rebuild loop in RefreshUI.
        /// </summary>
        private float refreshUiTime = 1f;

        private void OnEnable()
        {
            // Resume all states if animators where disabled (bug fix)
            if (this.animatorStates != null)
            {
                foreach (var t in this.animatorStates)
                {
                    t.Key.SetTrigger(t.Value);
                }
            }
        }

        /// <summary>
        /// With no created entries there is nothing to lay out, so no coroutine is started.
        /// </summary>
        public void Refresh()
        {
            if (this.rewardsInstances.Count == 0)
            {
                return;
            }

            this.StartCoroutine(RefreshUI());
        }

        private void Update()
        {
            // The first Update triggers one Refresh. If Configure has not created anything by
            // then, that Refresh returns early and the flag is still set, so it is not retried.
            if (!refreshedUi)
            {
                Refresh();
                refreshedUi = true;
            }
        }

        /// <summary>
        /// Starts a new animator list; reward objects from earlier calls are destroyed.
        /// </summary>
        public void Configure(LevelInfoRewardContainerV2.TierState state, List<RewardsSystem.Reward> tier)
        {
            this.animators = new List<Animator>();
            foreach (GameObject instance in this.rewardsInstances)
            {
                if (instance != null)
                {
                    GameObject.Destroy(instance);
                }
            }
            this.rewardsInstances.Clear();
            // Clearing first keeps rewardsInstances matching exactly the objects created by this
            // call.
            this.CheckDetailedRewards(state, tier);
        }

        public void Exit()
        {
            // Before the first Configure the list is null and no trigger is sent; destroyed
            // animators are skipped.
            if (this.animators != null)
            {
                foreach (Animator animator in this.animators)
                {
                    if (animator != null)
                    {
                        animator.SetTrigger("Exit");
                    }
                }
            }
        }

        private void CheckDetailedRewards(LevelInfoRewardContainerV2.TierState state, List<RewardsSystem.Reward> tier)
        {
            if (tier == null)
            {
                return;
            }

            string extension = string.Empty;

            // Locked tiers load the "_BN" variant of each icon: a Locked tier gives the suffix
            // "_BN.png" and every other state gives ".png".
            if (state == LevelInfoRewardContainerV2.TierState.Locked)
            {
                extension += "_BN";
            }

            extension += ".png";
            
            for (int i = 0; i < tier.Count; i++)
            {
                // A separator goes before every reward except the first, so three rewards build
                // reward, separator, reward, separator, reward.
                if (i != 0)
                {
                    this.AddRewardSeparator();
                }

                RewardsSystem.Reward reward = tier[i];
                this.AddRewardInfo(reward, extension);
            }
        }

        private void AddRewardInfo(RewardsSystem.Reward reward, string variant)
        {
            // Missing data or references skip this entry silently, but separators around it may
            // still be added.
            if (reward == null || this.rewardInfoPrefab == null || this.rewardInfoContainer == null)
            {
                return;
            }

            // The reward's name is mapped to a sprite name, any ".png" is stripped and the variant
            // suffix appended: a sprite name "coin.png" in a Locked tier becomes "coin_BN.png".
            Sprite iconSprite = Singleton<DordaTo>.Instance.atlasLoader.GetUISpriteFromAtlas(Singleton<DordaTo>.Instance.configuration.settings.GetSpriteNameFromKey(reward.name).Replace(".png", string.Empty) + variant);
            int rewardAmount = reward.quantity;

            GameObject rewardInfoObj = GameObject.Instantiate(this.rewardInfoPrefab.gameObject);
            // Passing false keeps the prefab's local layout values under the container, and scale
            // is then forced back to 1.
            rewardInfoObj.transform.SetParent(this.rewardInfoContainer, false);
            rewardInfoObj.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);

            RewardInfo rewardInfo = rewardInfoObj.GetComponent<RewardInfo>();
            rewardInfo.Configure(rewardAmount, iconSprite);

            // Tracked so the next Configure destroys it and Refresh knows there is content.
            this.rewardsInstances.Add(rewardInfoObj);
        }

        private void AddRewardSeparator()
        {
            if (this.separatorPrefab == null || this.rewardInfoContainer == null)
            {
                return;
            }

            GameObject separator = GameObject.Instantiate(this.separatorPrefab);
            // Unlike reward entries, separators are parented keeping their world position, so
            // scale is reset right after.
            separator.transform.SetParent(this.rewardInfoContainer);
            separator.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
            this.rewardsInstances.Add(separator);
        }

        /// <summary>
        /// Requests a rebuild every frame until accumulated frame time reaches refreshUiTime; with
        /// the default of 1 second at 60 frames per second that is about 60 requests.
        /// </summary>
        private IEnumerator RefreshUI()
        {
            float time = 0;

            while (time < refreshUiTime)
            {
                LayoutRebuilder.MarkLayoutForRebuild(this.rewardInfoContainer);
                time += Time.deltaTime;

                yield return null;
            }

            yield return null;
        }
    }
}
