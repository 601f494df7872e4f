using UnityEngine;
using UnityEngine.UI;

namespace ObnoNex.RewardsSystem.Rewards
{
    /// <summary>
    /// The character card of the rewards popup: shows the character's album art and doobers to
    /// the album.
    /// </summary>
    public class CharacterReward : BaseReward
    {
        [Header("References")]
        public SpriteRenderer characterRenderer;
        public Image characterImage;

        public void InitComponent(string characterName, Sprite characterSprite)
        {
            rewardName = characterName;
            family = FamilyRewards.Character.ToString();

            if (characterRenderer != null)
            {
                characterRenderer.sprite = characterSprite;
            }
            if (characterImage != null)
            {
                characterImage.sprite = characterSprite;
            }
            gameObject.SetActive(true);
        }
    }
}
