/*
 * Configures the character detail popup from two window parameters: character data and a sprite.
 * It derives bundle and prefab names from the character name and hands them to the popup's
 * CharacterDetailPopupWindowLogic, which loads the 3D model. It then sets the localized header
 * name, fills one level slot for each entry of the per-level rewards, and hides any extra slots.
 */
namespace ObnoNex.UI.PopUps
{
    using System.Collections.Generic;
    using UI.Album;
    using UnityEngine;
    using UnityEngine.UI;
    using Utils;
    using RewardsSystem;
    using AppManager;

    public class CharacterDetailWindowConfigurator : WindowViewConfigurator
    {
        [Header("References")]
        public LocalizeNonRomanicSelector characterNameSelector;
        public CharacterDetailLevelSlot[] characterLevelsSlots;
        
        private AlbumCharacterData characterData;
        private Sprite coinSprite;
        private const string BUNDLE_PREFIX = "characters/";
        private const string PREFAB_POSTFIX = "-CharacterPopUpDetail";
        private const string HEADER_TEXT_PREFIX = "album_character_card_header_";

        protected override void DynamicConfigure(WindowViewConfiguration conf)
        {
            // The parameter order is fixed: character data first, then the sprite shown only in
            // the current level's slot.
            characterData = conf.parameters[0] as AlbumCharacterData;
            coinSprite = conf.parameters[1] as Sprite;
            ConfigureUI();
        }

        private void ConfigureUI()
        {
            // A name "Hero" gives bundle "characters/hero" and prefab "Hero-CharacterPopUpDetail";
            // only the bundle is lowercased.
            string bundle = BUNDLE_PREFIX + characterData.name.ToLower();

            string prefabName = characterData.name + PREFAB_POSTFIX;
            CharacterDetailPopupWindowLogic logic = WindowManager.Instance.CurrentPopup.WindowLogic as CharacterDetailPopupWindowLogic;
            logic.InstantiateCharacter(bundle, prefabName);

            // The header key is built from the lowercased name, for example
            // album_character_card_header_hero.
            string charName = DordaTo.Instance.localization.Get(HEADER_TEXT_PREFIX + characterData.name.ToLower());
            if (characterNameSelector != null)
            {
                characterNameSelector.text = charName;
            }

            bool isMax = characterData.isMaxLevel;
            // Levels count from 1 and slot indexes from 0, so level 3 maps to slot index 2.
            int currentLevelIndex = characterData.level - 1;
            int currentXP = characterData.currentXP;
            int targetXP = characterData.totalXP;

            List<List<Reward>> rewardsPerLevel = characterData.rewardsPerLevel;

            for (int i = 0; i < characterLevelsSlots.Length; i++) 
            {
                CharacterDetailLevelSlot slot = characterLevelsSlots[i];

                // Slots beyond the number of reward levels are hidden, and levels beyond the slot
                // count are never shown.
                if(i >= rewardsPerLevel.Count)
                {
                    slot.gameObject.SetActive(false);
                    continue;
                }
                
                slot.gameObject.SetActive(true);

                int levelNumber = i + 1;

                List<Reward> rewards = rewardsPerLevel[i];

                // At level 3 below max, slots 0 and 1 are completed, slot 2 is unlocked with
                // progress, and the rest are locked; at max level every shown slot is completed.
                if (isMax || i < currentLevelIndex)
                {
                    slot.Configure(CharacterLevelStatus.COMPLETED, levelNumber, rewards);
                }
                else if (i == currentLevelIndex)
                {
                    // Only the current level receives the sprite and XP values, so only its slot
                    // shows a portrait and progress.
                    slot.Configure(CharacterLevelStatus.UNLOCKED, levelNumber, rewards, coinSprite, currentXP, targetXP);
                }
                else
                {
                    slot.Configure(CharacterLevelStatus.LOCKED, levelNumber, rewards);
                }                
            }
        }
    }
}
