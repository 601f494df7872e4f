/*
 * Fills one level row: a localized level label, a reward widget that the open popup's
 * CharacterDetailPopupWindowLogic builds under rewardPlaceholder, an optional portrait, and an
 * optional XP bar with a count. Each assigned field is filled only when its input is present.
 */
namespace ObnoNex.UI.PopUps
{
    using System.Collections.Generic;
    using AppManager;
    using ElmeNex.Core.Utils;
    using RewardsSystem;
    using TMPro;
    using UnityEngine;
    using UnityEngine.UI;
    using Utils;

    public class CharacterDetailLevelSlotItem : MonoBehaviour
    {
        public Text levelText;
        public Transform rewardPlaceholder;
        public Image characterPortrait;
        public Image progressBar;
        public TextMeshProUGUI progressText;
       
        public void Configure(int levelNumber, List<Reward> rewards, bool rewardOpened, Sprite characterPortrait = null, int currentXP = -1, int targetXP = -1)
        {
            if (levelText != null)
            {
                levelText.text = DordaTo.Instance.localization.GetFormatted("level", levelNumber);
            }

            if (rewardPlaceholder != null)
            {    
                // Requires the open popup's logic to be a CharacterDetailPopupWindowLogic, because
                // that logic builds and attaches the reward widget.
                CharacterDetailPopupWindowLogic logic = WindowManager.Instance.CurrentPopup.WindowLogic as CharacterDetailPopupWindowLogic;
                logic.ConfigureReward(rewards, rewardOpened, rewardPlaceholder);
            }

            if(this.characterPortrait != null && characterPortrait != null)
            {            
                this.characterPortrait.sprite = characterPortrait;
            }

            // A negative value on either side, which is the default, means no progress is shown.
            if(currentXP >= 0 && targetXP >= 0)
            { 
                if(progressBar != null)
                {
                    // For example, 150 of 400 XP gives a fill of 0.375; Image.fillAmount clamps
                    // values to the range 0 to 1.
                    float amount = (float)currentXP / (float)targetXP;
                    progressBar.fillAmount = amount;
                }

                if (progressText != null)
                {                    
                    progressText.text = currentXP + "/" + targetXP;
                }
            }
        }
    }
}
