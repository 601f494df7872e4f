/*
 * Shows one level row in one of three looks (locked, unlocked or completed) by activating only the
 * matching child item and passing the row data to it. Only the completed look receives true for
 * the reward-opened flag.
 */
namespace ObnoNex.UI.PopUps
{
    using System.Collections.Generic;
    using RewardsSystem;
    using UnityEngine;
    using Utils;

    public class CharacterDetailLevelSlot : MonoBehaviour
    {
        public CharacterDetailLevelSlotItem lockedItem;
        public CharacterDetailLevelSlotItem unlockedItem;
        public CharacterDetailLevelSlotItem completedItem;

        /// <summary>
        /// Portrait and XP default to null and -1, which the item treats as not given and skips.
        /// </summary>
        public void Configure(CharacterLevelStatus status, int levelNumber, List<Reward> rewards, Sprite characterPortrait = null, int currentXP = -1, int targetXP = -1)
        {
            // All three looks are hidden first so a reused slot never shows two at once; an
            // unknown status leaves all of them hidden.
            lockedItem.gameObject.SetActive(false);
            unlockedItem.gameObject.SetActive(false);
            completedItem.gameObject.SetActive(false);

            CharacterDetailLevelSlotItem item = null;
            bool completed = false;
            switch (status)
            {
                case CharacterLevelStatus.LOCKED:
                    item = lockedItem;
                    completed = false;
                    break;

                case CharacterLevelStatus.UNLOCKED:
                    item = unlockedItem;
                    completed = false;
                    break;

                case CharacterLevelStatus.COMPLETED:
                    item = completedItem;
                    completed = true;
                    break;

                default:
                    break;
            }

            if (item != null)
            {
                item.gameObject.SetActive(true);
                item.Configure(levelNumber, rewards, completed, characterPortrait, currentXP, targetXP);
            }
        }
    }
}
