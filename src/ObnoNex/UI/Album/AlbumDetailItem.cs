/*
 * Fills a reward slot group for one character level. InitComponent dispatches each reward by
 * family: chests and plain items take a sprite from the album atlas passed in by the popup, and
 * characters get a portrait card instantiated inside their container. The wasOpened flag picks the
 * open or closed chest sprite and the unlocked or locked look of character cards.
 */
using System.Collections;
using System.Collections.Generic;
using Core.Json;
using ObnoNex.AppManager;
using ObnoNex.RewardsSystem;
using ObnoNex.Utils;
using UnityEngine;
using UnityEngine.UI;
using ElmeNex.Core.Utils;

namespace ObnoNex.UI.Album
{
    /// <summary>
    /// One reward slot group. The reward at index i goes into containers[i], and rewards beyond the
    /// container count are skipped.
    /// </summary>
    public class AlbumDetailItem : MonoBehaviour
    {
        [Header("References")]
        [Space(5)]
        public Image[] containers;
        
        /// <summary>
        /// Keeps the array from the previous call when a null array is passed.
        /// </summary>
        private Sprite[] albumSprite;
        private bool wasOpened;

        private const string OPEN_POSTFIX = "_open";
        private const string CLOSE_POSTFIX = "_close";
        private const string ALBUM_PREFIX = "SW_Album_Reward_";
        private const string ALBUM_DETAIL_CHARACTER = "AlbumDetailItem_Character";

        /// <summary>
        /// Logs when there are more rewards than containers, then fills only the first min(rewards,
        /// containers) slots; for example, 4 rewards and 3 containers fill 3. Character rewards
        /// load as coroutines, so their cards may appear after this method returns.
        /// </summary>
        public void InitComponent(List<Reward> rewards, Sprite[] albumSprite, bool wasOpened)
        {
            if (rewards.Count > containers.Length) Debug.LogError("Hay más recompensas que containers");
            if (albumSprite != null) this.albumSprite = albumSprite;
            this.wasOpened = wasOpened;

            int total = Mathf.Min(rewards.Count, containers.Length);
            for (int i = 0; i < total; i++)
            {
                switch (rewards[i].family)
                {
                    case "Chest":
                        SetChest(rewards[i], i);
                        break;
                    case "Character":
                        StartCoroutine(SetCharacter(rewards[i], i));
                        break;
                    default:
                        SetItem(rewards[i], i);
                        break;
                }
            }
        }

        #region CONFIGURATION API
        /// <summary>
        /// The sprite name is the prefix, the box's prefab name, _open or _close, then .png, which
        /// the lookup strips again. A missing sprite is logged, and the container then gets null.
        /// </summary>
        void SetChest(Reward reward, int index)
        {
            Core.Json.BoxesJson box = DordaTo.Instance.itemController.GetBox(reward.name);

            string spriteName = string.Format("{0}{1}{2}{3}", ALBUM_PREFIX, box.prefabName, wasOpened ? OPEN_POSTFIX : CLOSE_POSTFIX, ".png");
            Sprite sprite = GetAlbumSpriteFromAtlas(spriteName);
            if (sprite == null)
            {
                Debug.LogError("Error loading reward image. Doesn't exist: " + spriteName);
            }
            containers[index].sprite = GetAlbumSpriteFromAtlas(spriteName);
        }

        /// <summary>
        /// The container image is hidden because the card instantiated inside it covers the slot.
        /// Excluded atlases load the portrait from Resources at once; otherwise the card is made
        /// only when the bundle texture arrives, and a failed load is logged and leaves the slot
        /// hidden.
        /// </summary>
        IEnumerator SetCharacter(Reward reward, int index)
        {
            string bundle = "textures/album/" + reward.chapterName.ToLower();
            string characterName = "SW_Album_Character_" + reward.name;
            bool isBundleExcluded = AppManager.DordaTo.Instance.configuration.assetBundles.IsAtlasExcluded(bundle);
            Sprite characterSprite = null;
            containers[index].enabled = false;

            if (isBundleExcluded)
            {
                characterSprite = Resources.Load<Sprite>(characterName);
                CreateCard(index, characterSprite);
            }
            else
            {
                yield return StartCoroutine(StarWarsUtils.Instance.WaitGetAssetFromBundleAsync<Texture2D>(bundle, characterName, (sp) =>
                {
                    if (sp != null)
                    {
                        characterSprite = Sprite.Create(sp, new Rect(0f, 0f, sp.width, sp.height), new Vector2(0.5f, 0.5f));
                        CreateCard(index, characterSprite);
                    }
                    else
                    {
                        Debug.LogError("No se ha podido cargar el portrait de " + characterName);
                    }
                }));
            }
        }

        /// <summary>
        /// Creates the card as a child of the slot and copies the prefab's anchored position, size
        /// and scale so the card matches the prefab's layout.
        /// </summary>
        void CreateCard(int index, Sprite characterSprite)
        {
            GameObject prefab = Resources.Load<GameObject>(ALBUM_DETAIL_CHARACTER);
            GameObject go = Instantiate(prefab, containers[index].transform);

            AlbumDetailCharacterItem albumCharacterItem = go.GetComponent<AlbumDetailCharacterItem>();
            albumCharacterItem.InitComponent(characterSprite, wasOpened);

            (go.transform as RectTransform).anchoredPosition3D = (prefab.transform as RectTransform).anchoredPosition3D;
            (go.transform as RectTransform).sizeDelta = (prefab.transform as RectTransform).sizeDelta;
            (go.transform as RectTransform).localScale = (prefab.transform as RectTransform).localScale;
        }

        /// <summary>
        /// Other families use the reward name directly, with no open or closed suffix.
        /// </summary>
        void SetItem(Reward reward, int index)
        {
            string spriteName = string.Format("{0}{1}{2}", ALBUM_PREFIX, reward.name, ".png");
            containers[index].sprite = GetAlbumSpriteFromAtlas(spriteName);
        }

        /// <summary>
        /// Linear search that compares names with .png removed on both sides, so either form
        /// matches. Null entries are skipped, and no match returns null. Requires albumSprite to
        /// have been set.
        /// </summary>
        public Sprite GetAlbumSpriteFromAtlas(string name)
        {
            string spriteNameReference = name.Replace(".png", string.Empty);
            for (int i = 0; i < albumSprite.Length; i++)
            {
                if (albumSprite[i] == null) continue;
                if (albumSprite[i].name.Replace(".png", string.Empty) == spriteNameReference)
                {
                    return albumSprite[i];
                }
            }
            return null;
        }
        #endregion
    }
}
