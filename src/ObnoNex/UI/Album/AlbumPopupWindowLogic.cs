using System.Collections.Generic;
using Core.Json.Missions;
using ElmeNex.Core.Utils;
using ObnoNex.AppManager;
using ObnoNex.UI.Windows;
using UnityEngine;

namespace ObnoNex.UI.Album
{
    /// <summary>
    /// Logic of the album popup: gives the configurator the album's content (the characters of
    /// every chapter, in chapter order) and holds the reward art of the detail cards. A tutorial may
    /// switch the cards' interaction off while it runs; it is on again each time the album opens.
    /// </summary>
    public class AlbumPopupWindowLogic : StarWarsWindowLogic
    {
        /// <summary>
        /// The album cards of one chapter.
        /// </summary>
        public class AlbumChapterInfo
        {
            public string chapter;
            public List<AlbumCharacterData> albumCharacterDataList = new List<AlbumCharacterData>();

            public AlbumChapterInfo(string chapter)
            {
                this.chapter = chapter;
            }
        }

        [Header("Album")]
        public Sprite[] albumSprite;

        public bool DisableCardInteraction { get; set; }

        /// <summary>
        /// One entry per chapter that has album characters; disabled characters are left out.
        /// </summary>
        public List<AlbumChapterInfo> LoadData()
        {
            List<AlbumChapterInfo> chapters = new List<AlbumChapterInfo>();
            if (!Singleton<DordaTo>.IsInstanceValid || DordaTo.Instance.missionsManager == null)
            {
                return chapters;
            }
            List<string> chapterNames = DordaTo.Instance.missionsManager.GetChapterNames();
            if (chapterNames == null)
            {
                return chapters;
            }
            for (int i = 0; i < chapterNames.Count; i++)
            {
                List<CharacterMission> characters = DordaTo.Instance.missionsManager.GetCharactersByChapterName(chapterNames[i]);
                if (characters == null)
                {
                    continue;
                }
                AlbumChapterInfo chapterInfo = new AlbumChapterInfo(chapterNames[i]);
                for (int j = 0; j < characters.Count; j++)
                {
                    AlbumCharacterData data = AlbumCharacterData.Create(characters[j], chapterNames[i]);
                    if (data != null)
                    {
                        chapterInfo.albumCharacterDataList.Add(data);
                    }
                }
                if (chapterInfo.albumCharacterDataList.Count > 0)
                {
                    chapters.Add(chapterInfo);
                }
            }
            return chapters;
        }

        protected override void WindowPreShow(Window window, bool forward)
        {
            DisableCardInteraction = false;
            base.WindowPreShow(window, forward);
        }
    }
}
