using System;
using System.Collections;
using System.Collections.Generic;
using Core.Json;
using ElmeNex.Core.Utils;
using ObnoNex.AppManager;
using ObnoNex.RewardsSystem;
using ObnoNex.UI.PopUps.RewardsPopup;
using UnityEngine;
using UnityEngine.UI;

namespace ObnoNex.UI.PopUps
{
    /// <summary>
    /// View of the rewards popup. Configure splits the rewards into steps: each simple reward
    /// (currency, power-up, consumable) lands in the row of the simple item, each character and each
    /// chest gets its own step (show, tap, exit). Taps move the sequence on; after the last step a
    /// tap sends the simple rewards to their counters and the popup closes (Exitpopups).
    /// </summary>
    public class RewardsPopupWindowView : PopupWindowView
    {
        /// <summary>
        /// One step of the sequence: a simple reward or a character (isSimple), or a chest named
        /// name holding rewards.
        /// </summary>
        public class RewardsObtained
        {
            public bool isSimple;
            public string name;
            public List<Reward> rewards = new List<Reward>();

            public RewardsObtained(bool isSimple, string name, List<Reward> rewards)
            {
                this.isSimple = isSimple;
                this.name = name;
                this.rewards = rewards;
            }
        }

        [Header("References")]
        public Camera chestCamera;
        public Text titleText;
        public GameObject tapToContinue;

        [Header("Items")]
        public RewardsPopupSimple simpleItem;
        public RewardsPopupCharacter characterItem;
        public RewardsPopupChest chestItem;

        private readonly List<RewardsObtained> steps = new List<RewardsObtained>();
        private bool hasSimpleRewards;
        private bool tapped;
        private bool exiting;

        /// <summary>
        /// title is a localization key (the caller's chest or title name); rewards are shown in
        /// their order.
        /// </summary>
        public void Configure(string title, List<Reward> rewards)
        {
            StopAllCoroutines();
            steps.Clear();
            hasSimpleRewards = false;
            exiting = false;
            tapped = false;

            if (titleText != null && !string.IsNullOrEmpty(title))
            {
                titleText.text = Singleton<DordaTo>.Instance.localization.Get(title);
            }

            List<Reward> simpleRewards = new List<Reward>();
            if (rewards != null)
            {
                for (int i = 0; i < rewards.Count; i++)
                {
                    Reward reward = rewards[i];
                    if (reward == null)
                    {
                        continue;
                    }
                    if (reward.family == DordaTo.CHEST_FAMILY)
                    {
                        steps.Add(new RewardsObtained(false, reward.name, GetChestContent(reward.name)));
                    }
                    else
                    {
                        if (reward.family != DordaTo.CHARACTER_FAMILY)
                        {
                            simpleRewards.Add(reward);
                        }
                        steps.Add(new RewardsObtained(true, reward.name, new List<Reward>() { reward }));
                    }
                }
            }
            hasSimpleRewards = simpleRewards.Count > 0;

            SetItemActive(characterItem, false);
            SetItemActive(chestItem, false);
            if (simpleItem != null)
            {
                simpleItem.gameObject.SetActive(true);
                simpleItem.PrepopulateSimpleRewards(simpleRewards);
            }
            if (tapToContinue != null)
            {
                tapToContinue.SetActive(false);
            }
            StartCoroutine(ShowSequence());
        }

        /// <summary>
        /// The player's tap: ends the current wait of the sequence.
        /// </summary>
        public void Tap()
        {
            if (!exiting)
            {
                tapped = true;
            }
        }

        /// <summary>
        /// Closes the popup once every reward has left it.
        /// </summary>
        public void Exitpopups()
        {
            if (PopupWindow != null && Singleton<WindowManager>.IsInstanceValid)
            {
                Singleton<WindowManager>.Instance.ClosePopup(PopupWindow.WindowId, NavigationActionPriority.ExecuteWhenReady);
            }
        }

        private IEnumerator ShowSequence()
        {
            for (int i = 0; i < steps.Count; i++)
            {
                RewardsObtained step = steps[i];
                AbstractRewardsPopupItem item = GetItem(step);
                if (item == null)
                {
                    continue;
                }
                bool isSimple = item == simpleItem;
                if (!isSimple)
                {
                    SetItemActive(item, true);
                }

                bool done = false;
                yield return StartCoroutine(item.Show(step, () => done = true));
                if (isSimple)
                {
                    continue;
                }
                yield return WaitFor(() => done);
                yield return WaitTap();

                yield return StartCoroutine(item.Tapped(null));
                if (item == chestItem)
                {
                    yield return WaitTap();
                }

                done = false;
                yield return StartCoroutine(item.Exit(() => done = true));
                yield return WaitFor(() => done);
                SetItemActive(item, false);
            }

            yield return WaitTap();
            exiting = true;
            if (hasSimpleRewards && simpleItem != null)
            {
                yield return StartCoroutine(simpleItem.CloseAll());
            }
            else
            {
                Exitpopups();
            }
        }

        /// <summary>
        /// Waits for the condition; a tap also ends the wait, so an item whose art failed to load
        /// can't stall the popup.
        /// </summary>
        private IEnumerator WaitFor(Func<bool> condition)
        {
            tapped = false;
            while (!condition() && !tapped)
            {
                yield return null;
            }
            tapped = false;
        }

        private IEnumerator WaitTap()
        {
            tapped = false;
            if (tapToContinue != null)
            {
                tapToContinue.SetActive(true);
            }
            while (!tapped)
            {
                yield return null;
            }
            tapped = false;
            if (tapToContinue != null)
            {
                tapToContinue.SetActive(false);
            }
        }

        private AbstractRewardsPopupItem GetItem(RewardsObtained step)
        {
            if (!step.isSimple)
            {
                return chestItem;
            }
            if (step.rewards.Count > 0 && step.rewards[0].family == DordaTo.CHARACTER_FAMILY)
            {
                return characterItem;
            }
            return simpleItem;
        }

        private static void SetItemActive(AbstractRewardsPopupItem item, bool active)
        {
            if (item != null)
            {
                item.gameObject.SetActive(active);
            }
        }

        /// <summary>
        /// What the chest shows when opened: the rewards of one of its variants, picked at random.
        /// </summary>
        private static List<Reward> GetChestContent(string chestName)
        {
            List<Reward> content = new List<Reward>();
            BoxesJson box = Singleton<DordaTo>.Instance.itemController.GetBox(chestName);
            if (box == null || box.boxVariant == null || box.boxVariant.Count == 0)
            {
                return content;
            }
            BoxVariant variant = box.boxVariant[UnityEngine.Random.Range(0, box.boxVariant.Count)];
            if (variant == null || variant.BoxPossibleRewards == null)
            {
                return content;
            }
            for (int i = 0; i < variant.BoxPossibleRewards.Count; i++)
            {
                BoxReward boxReward = variant.BoxPossibleRewards[i];
                if (boxReward != null)
                {
                    content.Add(new Reward(boxReward.itemRewards, boxReward.quantity, boxReward.family.ToString()));
                }
            }
            return content;
        }
    }
}
