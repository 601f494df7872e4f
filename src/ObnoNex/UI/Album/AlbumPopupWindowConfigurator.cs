/*
 * Builds the album popup grid in two phases. StaticConfigure loads the chapter data and fills the
 * content with one layout placeholder per character, so the layout has its final size at once. The
 * next Update starts InitPopup, which swaps the placeholders for real cards one by one, waiting
 * timeBetweenCards before each, and raises OnConfigured once all cards exist.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using ObnoNex.Utils;
using UnityEngine;
using UnityEngine.UI;
using Core.Json.Levels;

namespace ObnoNex.UI.Album
{
    public class AlbumPopupWindowConfigurator : WindowViewConfigurator
    {
        /// <summary>
        /// Raised after the last card is created; because it is static, every popup instance shares
        /// the same subscribers.
        /// </summary>
        public static Action OnConfigured;

        [Header("References")]
        public GameObject characterGO;
        public GameObject characterEventGO;
        public Button backButton;

        [Header("Containers")]
        public RectTransform chapterContent;

        [Header("Settings")]
        public float timeBetweenCards;

        /// <summary>
        /// Chapter list taken from the popup logic; InitPopup stores each created card back into
        /// its character entry.
        /// </summary>
        public List<AlbumPopupWindowLogic.AlbumChapterInfo> albumChapterInfoList { get; private set; }

        private bool isConfigured = false;
        private bool isLaunched = false;

        /// <summary>
        /// Created in data order and consumed from the front, so the nth card takes the nth
        /// placeholder's slot.
        /// </summary>
        List<GameObject> placeholders = new List<GameObject>();

        protected override void DynamicConfigure(WindowViewConfiguration configuration)
        {
        }

        protected internal override void StaticConfigure()
        {
            albumChapterInfoList = (Window.WindowLogic as AlbumPopupWindowLogic).LoadData();

            int chaptersCount = albumChapterInfoList.Count;
            int characterCount = 0;
            for (int i = 0; i < chaptersCount; i++)
            {
                characterCount = albumChapterInfoList[i].albumCharacterDataList.Count;
                for (int j = 0; j < characterCount; j++)
                {
                    AddLayoutPlaceholder();
                }
            }
            isConfigured = true;
        }

        /// <summary>
        /// Starts the card coroutine once, after StaticConfigure has run.
        /// </summary>
        void Update()
        {
            if (isConfigured && !isLaunched)
            {
                isLaunched = true;
                StartCoroutine(InitPopup());
            }
        }

        #region STATIC CONFIGURATION
        void AddLayoutPlaceholder()
        {
            GameObject instancedCharacter = StarWarsUtils.Instance.InstantiateAndSetAsChild(
                Resources.Load("AlbumCharacterItemLayoutPlaceholder") as GameObject, chapterContent, "AlbumCharacterItemLayoutPlaceholder", true);
            placeholders.Add(instancedCharacter);
        }

        IEnumerator InitPopup()
        {
            // One WaitForSeconds is reused for every card; for example, 10 characters with 0.1 s
            // spacing take about a second.
            WaitForSeconds timer = new WaitForSeconds(timeBetweenCards);

            int chaptersCount = albumChapterInfoList.Count;
            int characterCount = 0;

            for (int i = 0; i < chaptersCount; i++)
            {
                characterCount = albumChapterInfoList[i].albumCharacterDataList.Count;
                for (int j = 0; j < characterCount; j++)
                {
                    yield return timer;

                    // Reemplazar el placeholder por la carta verdadera
                    int siblingIndex = 0;
                    // The sibling index is read before Destroy, which takes effect only at the end
                    // of the frame, and the new card is placed at that index. With no placeholder
                    // left, the card goes to index 0.
                    if (placeholders.Count > 0)
                    {
                        var selectedPlaceholder = placeholders[0];
                        siblingIndex = selectedPlaceholder.transform.GetSiblingIndex();
                        placeholders.Remove(selectedPlaceholder);
                        Destroy(selectedPlaceholder);
                    }

                    // Event chapters use a separate card prefab.
                    GameObject characterPrefab = GetCharacterGO(albumChapterInfoList[i].chapter);
                    GameObject instancedCharacter = StarWarsUtils.Instance.InstantiateAndSetAsChild(
                        characterPrefab, chapterContent, null, true);

                    instancedCharacter.transform.SetSiblingIndex(siblingIndex);

                    AlbumCharacterItem albumCharacterItem = instancedCharacter.GetComponent<AlbumCharacterItem>();
                    // The prefab transform is passed in as the card's original transform.
                    albumCharacterItem.InitComponent(albumChapterInfoList[i].albumCharacterDataList[j], characterPrefab.transform);
                    albumChapterInfoList[i].albumCharacterDataList[j].albumCharacterItem = albumCharacterItem;
                }
            }

            if (OnConfigured != null) OnConfigured();
        }

        GameObject GetCharacterGO(string chapterName)
        {
            if (IsEventChapter(chapterName)) return characterEventGO;
            return characterGO;
        }

        /// <summary>
        /// A chapter counts as an event when its abstract chapter is an EventChapter.
        /// </summary>
        bool IsEventChapter(string chapterName)
        {
            return LevelDataController.GetAbstractChapter(chapterName) is EventChapter;
        }
        #endregion
    }
}
