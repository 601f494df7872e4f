/*
 * Shows a single character reward and later flies it out. Show loads the character's album image
 * for the current map, initializes the CharacterReward with it and fires the enter animation. The
 * image comes from Resources when the album bundle is excluded; otherwise it is loaded
 * asynchronously from the bundle and wrapped into a sprite. Exit hides the popup background,
 * disables the animator and moves the reward using the rewards popup's chest camera. When the move
 * finishes, Exit hides the reward, runs the exit callback and refreshes the map's album
 * notification.
 */
using System;
using System.Collections;
using UnityEngine;
using ElmeNex.Core.Utils;
using ObnoNex.AppManager;
using ObnoNex.RewardsSystem.Rewards;
using ObnoNex.RewardsSystem;
using ObnoNex.UI.Windows;
using ObnoNex.Utils;
using ElmeNex.Assets;

namespace ObnoNex.UI.PopUps.RewardsPopup
{
    public class RewardsPopupCharacter : AbstractRewardsPopupItem
    {
        #region PUBLIC_VARIABLES
        [Header("References")]
        public Transform rewardContainer;
        public Animator animator;
        public CharacterReward characterReward;
        #endregion

        #region PUBLIC_METHODS
        public override IEnumerator Show(RewardsPopupWindowView.RewardsObtained rewardsObtained, Action callback = null)
        {
            // A chest reward logs an error here and ends the coroutine without invoking the
            // callback.
            if (!rewardsObtained.isSimple)
            {
                Debug.LogError("Reward incorrecta");
                yield break;
            }
            showCallBack = callback;

            // The bundle path is built from the lowercased current map name, and the asset name
            // from the first reward's name, so only rewards[0] is shown.
            string bundle = "textures/album/" + Singleton<DordaTo>.Instance.memoryCard.user.GetCurrentMap().ToLower();
            string characterName = "SW_Album_Character_" + rewardsObtained.rewards[0].name;

            bool isBundleExcluded = Singleton<DordaTo>.Instance.configuration.assetBundles.IsAtlasExcluded(bundle);

            Sprite characterSprite = null;

            // An excluded bundle loads from Resources. If the sprite is missing there, the show
            // callback still runs, as on the bundle path.
            if (isBundleExcluded)
            {
                characterSprite = Resources.Load<Sprite>(characterName);
                if (characterSprite != null)
                {
                    characterReward.InitComponent(rewardsObtained.rewards[0].name, characterSprite);
                    animator.SetTrigger("CharacterRewardEnter");
                }
                if (showCallBack != null)
                {
                    showCallBack();
                }
            }
            else
            {
                // Waits for the async load. The lambda wraps the loaded texture in a sprite that
                // covers the full texture and is pivoted at its centre. It invokes the callback
                // even when the texture is null, so the popup flow continues without an image.
                yield return StartCoroutine(Singleton<StarWarsUtils>.Instance.WaitGetAssetFromBundleAsync<Texture2D>(bundle, characterName,
                (Texture2D sp) =>
                {
                    if (sp != null)
                    {
                        characterSprite = Sprite.Create(sp, new Rect(0, 0, sp.width, sp.height), new Vector2(0.5f, 0.5f));
                        if (characterSprite != null)
                        {
                            characterReward.InitComponent(rewardsObtained.rewards[0].name, characterSprite);
                            animator.SetTrigger("CharacterRewardEnter");
                        }
                    }
                    if (callback != null)
                    {
                        callback();
                    }
                }));
            }
        }

        public override IEnumerator Tapped(System.Action callback = null)
        {
            // Tapping has no animation of its own, so the callback runs at once.
            tapCallBack = callback;

            if (tapCallBack != null)
            {
                tapCallBack();
            }

            yield break;
        }

        public override IEnumerator Exit(System.Action callback = null)
        {
            exitCallBack = callback;
            BaseReward.Cases case_ = CheckExitCase(characterReward);
            BackgroundPopUpWindowLogic.HideBackground();
            animator.enabled = false;
            // CheckExitCase is called without fromChest, which gives the plain Cards case. The
            // current popup view is cast to RewardsPopupWindowView to reach its chestCamera.
            characterReward.MoveTo(configuration, case_, (Singleton<WindowManager>.Instance.CurrentPopup.PopupWindowView as RewardsPopupWindowView).chestCamera, () =>
            {
                characterReward.gameObject.SetActive(false);
                FinishExitAnimation();

                // After the move, the current window is cast to MapMainViewConfigurator so its
                // album notification can be updated.
                var _mapMainViewConfigurator = Singleton<WindowManager>.Instance.CurrentWindow.WindowViewConfigurator as MapMainViewConfigurator;
                _mapMainViewConfigurator.UpdateAlbumNotification();
            });
            yield break;
        }
        #endregion

        #region PROTECTED_METHODS
        protected void FinishExitAnimation()
        {
            if(exitCallBack != null)
            {
                exitCallBack();
            }
        }
        #endregion
    }
}
