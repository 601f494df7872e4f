/*
 * Plays a chest reward in three steps. Show loads the chest prefab named by the box config and
 * instantiates it. Tapped opens the chest and spawns one SimpleReward per content item. Exit makes
 * the chest disappear and flies every reward out. The calls must come in that order: Tapped builds
 * simpleRewards, which Exit and PlayRewardsOutOfChest read, and chestController is set only once
 * ConfigureChest receives a prefab. numberOfDoneMoves counts finished moves across Exit's
 * callbacks, and when it reaches the reward count the exit callback runs and the spawned rewards
 * are destroyed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using ElmeNex.Core.Utils;
using Core.Json;
using ObnoNex.AppManager;
using ObnoNex.RewardsSystem;
using ObnoNex.Utils;
using DG.Tweening;
using ObnoNex.RewardsSystem.Rewards;

namespace ObnoNex.UI.PopUps.RewardsPopup
{
    public class RewardsPopupChest : AbstractRewardsPopupItem
    {
        private const string CHEST_EXIT_AUDIO = "UI_Rewards_chestTeleport";
        private const string REWARDS_EXIT_AUDIO = "UI_Rewards_CollectInventory";

        [Header("References")]
        public Transform[] rewardsTransform;
        public Animator rewardsAnimator;
        public Transform modelContainerTransform;

        #region PRIVATE_VARIABLES
        /// <summary>
        /// Filled by SetChestRewards; the reward at index i is parented under rewardsTransform[i].
        /// </summary>
        private List<SimpleReward> simpleRewards;
        private RewardsPopupWindowView.RewardsObtained rewardsObtained;
        private RewardChestController chestController;
        /// <summary>
        /// Shared by every move callback that Exit registers; CheckIfAllParticlesAreDone resets it
        /// to 0 on completion.
        /// </summary>
        private int numberOfDoneMoves = 0;
        #endregion

        #region UNITY_BEHAVIOUR
        void OnDestroy()
        {
            // Stops any pending bundle load and Exit's timed waits, so they do not run on a
            // destroyed object.
            StopAllCoroutines();
        }
        #endregion

        #region PUBLIC_METHODS
        public override IEnumerator Show(RewardsPopupWindowView.RewardsObtained rewardsObtained, Action callback = null)
        {
            // Stored before validation; SetChestRewards reads its reward list later, on tap.
            this.rewardsObtained = rewardsObtained;
            if (rewardsObtained.isSimple)
            {
                Debug.LogError("Reward Incorrecta");
                yield break;
            }
            BoxesJson box = Singleton<DordaTo>.Instance.itemController.GetBox(rewardsObtained.name);
            // Waits frame by frame until this object is active before loading the chest.
            while(!gameObject.activeSelf)
            {
                yield return null;
            }
            GameObject go = null;

            // An excluded prefab bundle, or a box with no bundle, loads the prefab from Resources
            // by name. Any other box loads it asynchronously from the lowercased bundle.
            if (Singleton<DordaTo>.Instance.configuration.assetBundles.IsPrefabsExcluded(box.assetBundle))
            {
                go = Resources.Load(box.prefabName) as GameObject;
                ConfigureChest(callback, go);
            }
            else if (string.IsNullOrEmpty(box.assetBundle))
            {
                go = Resources.Load(box.prefabName) as GameObject;
                ConfigureChest(callback, go);
            }
            else
            {
                yield return StartCoroutine(Singleton<StarWarsUtils>.Instance.WaitGetAssetFromBundleAsync<GameObject>(box.assetBundle.ToLower(), box.prefabName,
                (GameObject result) =>
                {
                    go = result;
                    ConfigureChest(callback, go);
                }));
            }
        }

        /// <summary>
        /// Destroys any previous chest model first. With a null prefab, nothing new is created and
        /// the show callback is not invoked. The prefab's local position, rotation and scale are
        /// copied onto the instance under modelContainerTransform.
        /// </summary>
        private void ConfigureChest(Action callback, GameObject go)
        {
            if (chestController != null)
            {
                Destroy(chestController.gameObject);
            }

            if (go != null)
            {
                GameObject chestModel = Instantiate(go, modelContainerTransform);
                chestModel.transform.localPosition = go.transform.localPosition;
                chestModel.transform.localRotation = go.transform.localRotation;
                chestModel.transform.localScale = go.transform.localScale;

                chestController = chestModel.GetComponent<RewardChestController>();
                // EnterChest receives the show callback, and the rewards animator is reset for the
                // new chest.
                chestController.EnterChest(callback);
                ResetRewardsAnimator();
            }
        }

        public override IEnumerator Tapped(System.Action callback = null)
        {
            tapCallBack = callback;
            // SetChestRewards runs before the chest opens, so simpleRewards exists for
            // PlayRewardsOutOfChest to pick its trigger from.
            SetChestRewards();
            chestController.OpenChest();
            chestController.StopGlow();
            yield return null;
        }

        public override IEnumerator Exit(System.Action callback = null)
        {
            exitCallBack = callback;
            AudioEventsBroadcaster.SendAudioEvent(CHEST_EXIT_AUDIO, MasterSoundManager.EventOption.PLAY, null);

            chestController.Disappear();

            // Together the two waits leave 1.75 s between Disappear and the reward moves.
            yield return new WaitForSeconds(0.75f);

            yield return new WaitForSeconds(1f);

            bool exist = false;

            for (int i = 0; i < simpleRewards.Count; i++)
            {
                if (simpleRewards[i] == null)
                {
                    Debug.LogError("Simple reward is null");
                    continue;
                }
                exist = true;

                // Each move uses the chest variant of its exit case. Its callback bumps the shared
                // counter and checks it against the list size. With three rewards, the third
                // finished move gives 3 >= 3 and completes the exit.
                simpleRewards[i].MoveTo(configuration, CheckExitCase(simpleRewards[i], true), (Singleton<WindowManager>.Instance.CurrentPopup.PopupWindowView as RewardsPopupWindowView).chestCamera, () =>
                    {
                        numberOfDoneMoves++;
                        CheckIfAllParticlesAreDone(simpleRewards.Count);
                    });
            }

            // The collect sound plays only if at least one non-null reward was moved.
            if(exist)
            {
                AudioEventsBroadcaster.SendAudioEvent(REWARDS_EXIT_AUDIO, MasterSoundManager.EventOption.PLAY, null);
            }
        }

        private void SetChestRewards()
        {
            simpleRewards = new List<SimpleReward>();
            GameObject simpleRewardPrefab;
            GameObject go;
            SimpleReward simpleRewardConfigures;

            for (int i = 0; i < rewardsObtained.rewards.Count; i++)
            {
                // The prefab comes from Resources under the reward name plus "_SimpleReward".
                // Reward i goes into slot i, so rewardsTransform needs at least as many slots as
                // there are rewards.
                simpleRewardPrefab = Resources.Load(rewardsObtained.rewards[i].name + "_SimpleReward") as GameObject;
                go = Instantiate(simpleRewardPrefab);
                go.transform.SetParent(rewardsTransform[i]);
                go.transform.localPosition = Vector3.zero;
                go.transform.localRotation = Quaternion.identity;
                go.transform.localScale = simpleRewardPrefab.transform.localScale;
                simpleRewardConfigures = go.GetComponent<SimpleReward>();
                simpleRewardConfigures.SetReward(rewardsObtained.rewards[i].name, rewardsObtained.rewards[i].quantity, rewardsObtained.rewards[i].family, false);
                simpleRewards.Add(simpleRewardConfigures);
            }
        }

        private void DestroyChestRewards()
        {
            foreach( SimpleReward go  in simpleRewards)
            {
                if(go != null)
                {
                    Destroy(go.gameObject);
                }
            }
            simpleRewards.Clear();
        }
        #endregion

        #region PROTECTED_METHODS
        protected void CheckIfAllParticlesAreDone(int totalCount)
        {
            // The exit callback runs before the rewards are destroyed. The counter is reset so
            // that a later Exit counts from zero.
            if (totalCount <= numberOfDoneMoves)
            {
                if (exitCallBack != null)
                {
                    exitCallBack();
                }
                numberOfDoneMoves = 0;
                DestroyChestRewards();
            }
        }
        #endregion

        public void ChestAnimationOpen()
        {
            chestController.PlayOpenParticles();
        }

        public void PlayRewardsOutOfChest()
        {
            // The trigger name comes from the reward count; for example, three rewards fire
            // "Rewardsx3". The animator therefore needs one trigger per possible count.
            rewardsAnimator.SetTrigger("Rewardsx" + simpleRewards.Count);
        }

        public void ResetRewardsAnimator()
        {
            rewardsAnimator.SetTrigger("Reset");
        }
    }
}
