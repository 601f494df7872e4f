/*
 * Shows simple rewards, one per Show call, inside a layout container, and later flies all of them
 * out together. PrepopulateSimpleRewards can reserve placeholder slots first. Show then uses them
 * up in order, putting each reward at the hierarchy position of the first remaining placeholder.
 * simpleRewards accumulates across Show calls until CloseAll moves every reward out. When the last
 * move ends, CloseAll asks the current RewardsPopupWindowView to exit its popups. Tapped only
 * stores its callback, and Exit invokes its callback at once.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using ObnoNex.AppManager;
using ObnoNex.RewardsSystem;
using ObnoNex.Utils;
using ElmeNex.Core.Utils;

namespace ObnoNex.UI.PopUps.RewardsPopup
{
    public class RewardsPopupSimple : AbstractRewardsPopupItem
    {
        #region PUBLIC_VARIABLES
        [Header("References")]
        public RectTransform simpleRewardContainer;
        public Animator animator;
        #endregion

        #region PRIVATE_VARIABLES    
        private List<SimpleReward> simpleRewards = new List<SimpleReward>();
        private List<GameObject> placeholders = new List<GameObject>();
        #endregion

        #region PUBLIC_METHODS

        /// <summary>
        /// Only the families "Consumible", "Currency" and "PowerUp" get a placeholder; rewards of
        /// any other family are skipped.
        /// </summary>
        public void PrepopulateSimpleRewards(List<Reward> rewards)
        {
            foreach (Reward current in rewards)
            {
                switch (current.family)
                {
                    case "Consumible":
                    case "Currency":
                    case "PowerUp":
                        AddLayoutPlaceholder();
                        break;
                }
            }
        }

        private void AddLayoutPlaceholder()
        {
            // Placeholders are kept in creation order, so index 0 is the first one added under
            // simpleRewardContainer.
            GameObject placeholder = Singleton<StarWarsUtils>.Instance.InstantiateAndSetAsChild(Resources.Load("RewardLayoutPlaceholder") as GameObject, simpleRewardContainer, "RewardLayoutPlaceholder", true);
            placeholders.Add(placeholder);
        }

        public override IEnumerator Show(RewardsPopupWindowView.RewardsObtained rewardsObtained, Action callback = null)
        {           
            // The default of 0 puts the reward first in the container when no placeholder remains.
            int layoutPlaceholderIndex = 0; 

            if (!rewardsObtained.isSimple)
            {
                Debug.LogError("Reward incorrecta");
                yield break;
            }
            showCallBack = callback;


            // Destroy takes effect at the end of the frame, so the placeholder still holds its
            // index when the reward is inserted before it. For example, with placeholders at
            // sibling indices 2 and 3, the first Show places its reward at index 2.
            if (placeholders.Count > 0) //First try to replace placeholders
            {
                GameObject placeholder = placeholders[0]; //index 0 should be the left most placeholder
                layoutPlaceholderIndex = placeholder.transform.GetSiblingIndex(); //to put the reward in the same place in the hierarchy

                placeholders.Remove(placeholder);
                Destroy(placeholder);
            }

            // Only rewards[0] is shown. Its prefab comes from Resources under the reward name plus
            // "_SimpleReward".
            GameObject simpleRewardPrefab = Resources.Load(rewardsObtained.rewards[0].name + "_SimpleReward") as GameObject;
            GameObject go = Instantiate(simpleRewardPrefab);
            go.name = "SimpleRewardItem";
            go.transform.SetParent(simpleRewardContainer);
            go.transform.localPosition = Vector3.zero;
            go.transform.localRotation = Quaternion.identity;
            go.transform.localScale = simpleRewardPrefab.transform.localScale;

            go.transform.SetSiblingIndex(layoutPlaceholderIndex);

            SimpleReward simpleReward = go.GetComponent<SimpleReward>();
            simpleReward.SetReward(rewardsObtained.rewards[0].name, rewardsObtained.rewards[0].quantity, rewardsObtained.rewards[0].family, false);
            simpleReward.SetTrigger("SimpleRewardEnter");
            simpleRewards.Add(simpleReward);
            if (showCallBack != null)
            {
                showCallBack();
            }
        }

        public override IEnumerator Tapped(System.Action callback = null)
        {
            tapCallBack = callback;
            yield break;
        }

        public override IEnumerator Exit(System.Action callback = null)
        {
            exitCallBack = callback;
            if (exitCallBack != null)
            {
                exitCallBack();
            }
            yield break;
        }

        public IEnumerator CloseAll()
        {

            // Works on a copy so that the move callbacks can remove entries from it. Rewards are
            // launched from last to first, with a random 0.1–0.3 s pause between launches.
            // simpleRewards is cleared once every move has been launched, not when the moves
            // finish.
            List<SimpleReward> pendingRewards = new List<SimpleReward>(simpleRewards);
            for (int i = pendingRewards.Count - 1; i >= 0; i--)
            {
                SimpleReward simpleReward = pendingRewards[i];
                // The non-chest exit case is used, with the canvas world camera instead of the
                // chest camera.
                BaseReward.Cases case_ = CheckExitCase(simpleReward);
                simpleReward.MoveTo(configuration, case_, Singleton<WindowManager>.Instance.Canvas.worldCamera, () =>
                    {
                        pendingRewards.Remove(simpleReward);
                        // The callback that empties the copy is the last move to finish, and only
                        // that one triggers Exitpopups.
                        if (pendingRewards.Count == 0)
                        {

                            var popUpWindowView = Singleton<WindowManager>.Instance.CurrentPopup.GameObject.GetComponent<RewardsPopupWindowView>();
                            if(popUpWindowView != null)
                            {
                                popUpWindowView.Exitpopups();
                            }
                        }
                    });
                yield return new WaitForSeconds(UnityEngine.Random.Range(0.1f, 0.3f));
            }
            simpleRewards.Clear();
        }
        #endregion

        #region PROTECTED_METHODS
        protected void FinishExitAnimation()
        {
            if (exitCallBack != null)
            {
                exitCallBack();
            }
        }
        #endregion
    }
}
