using System;
using System.Collections.Generic;
using Core.Json.Levels;
using ElmeNex.Core.Utils;
using ObnoNex.AppManager;
using UnityEngine;

namespace ObnoNex.Maps.Bases
{
    /// <summary>
    /// A heroic level: a gate on the planet path. It stays closed after the level before it is
    /// won, until the player opens it with memory discs (KeysToUnlock) or gems; tapping it closed
    /// asks for the keys (the heroic memory popup), tapping it open plays it like any level.
    /// </summary>
    public class HeroicLevelButton : PlanetLevelButton
    {
        public static new event Action<int> OnOpenedLevelInfo;
        public static event Action<int> OnOpenedMemoryKeyRequest;

        [Header("Heroic Memory")]
        public HeroicMemoryConfiguration heroicMemoryConfiguration = new HeroicMemoryConfiguration();

        private string ChapterName
        {
            get { return transform.parent.parent.name; }
        }

        /// <summary>
        /// Memory discs the gate costs.
        /// </summary>
        public int KeysToUnlock
        {
            get
            {
                object gameLevels = Singleton<DordaTo>.Instance.gameLevels;
                return gameLevels == null ? heroicMemoryConfiguration.keysToUnlock : LevelDataController.GetPlanetLevelQuantityKeys(gameLevels, ChapterName, levelNumber - 1);
            }
        }

        /// <summary>
        /// Open once bought, and of course once the heroic level itself is won.
        /// </summary>
        public bool IsGateOpened
        {
            get
            {
                DordaTo dordaTo = Singleton<DordaTo>.Instance;
                if (dordaTo.memoryCard.planetProgression.ExistProgression(ChapterName, "coreMemories")
                    && dordaTo.memoryCard.planetProgression.FarthestLevelFinished(ChapterName, "coreMemories") >= levelNumber - 1)
                {
                    return true;
                }
                return IsSoftGateOpened(ChapterName, levelNumber);
            }
        }

        /// <summary>
        /// Whether the player bought the gate at that level of the chapter.
        /// </summary>
        public static bool IsSoftGateOpened(string chapter, int levelNumber)
        {
            DordaTo dordaTo = Singleton<DordaTo>.Instance;
            VirtualPaymentsManager virtualPayments = dordaTo.paymentsManager != null ? dordaTo.paymentsManager.GetComponent<VirtualPaymentsManager>() : null;
            return virtualPayments != null && virtualPayments.IsSoftGateOpened(chapter, levelNumber);
        }

        public override void ConfigureButton()
        {
            if (!Singleton<DordaTo>.Instance.memoryCard.planetProgression.ExistProgression(ChapterName, "coreMemories")) return;

            PathDrawerPlanet pathDrawerPlanet = Singleton<MapController>.Instance.pathDrawer as PathDrawerPlanet;
            int farthestLevelFinished = Singleton<DordaTo>.Instance.memoryCard.planetProgression.FarthestLevelFinished(ChapterName, "coreMemories");

            if (levelNumber - 1 <= farthestLevelFinished)
            {
                IsUnlocked = true;
                CheckTiers();
            }
            else if (levelNumber - 1 == farthestLevelFinished + 1 && IsGateOpened)
            {
                IsUnlocked = true;
                CheckTiers();
            }
            else
            {
                // The gate holds: it stays closed, and so does every level behind it.
                IsUnlocked = false;
                if (pathDrawerPlanet != null && levelNumber > pathDrawerPlanet.NextHeroicLevel && farthestLevelFinished + 1 < pathDrawerPlanet.LastHeroicLevel)
                {
                    IsVisible = false;
                }
            }
        }

        protected override void GotoGame()
        {
            if (blackBoard.BlackBoard.isLoadingLevel)
            {
                return;
            }
            if (!isUnlocked)
            {
                OpenMemoryKeyRequest();
                return;
            }

            ConfigureBlackboard();
            WindowViewConfiguration config = new WindowViewConfiguration(new List<object>() { string.Empty, levelNumber, levelDifficulty });
            Singleton<WindowManager>.Instance.NavigateTo(windowIdPopup, config);
            if (OnOpenedLevelInfo != null) OnOpenedLevelInfo(levelNumber);
        }

        /// <summary>
        /// Opens the heroic memory popup, which offers to open the gate. A free opening (not asked
        /// by a tap, e.g. after the memory shards reached the gate) waits until the windows are
        /// ready instead of being dropped.
        /// </summary>
        public void OpenMemoryKeyRequest(bool freePopUpOpening = false)
        {
            NavigationActionPriority priority = freePopUpOpening ? NavigationActionPriority.ExecuteWhenReady : NavigationActionPriority.ExecuteIfReady;
            Singleton<WindowManager>.Instance.NavigateTo(WindowId.HeroicMemoryInfoPopup, new WindowViewConfiguration(new List<object>() { BuildConfiguration() }), priority);
            if (OnOpenedMemoryKeyRequest != null) OnOpenedMemoryKeyRequest(levelNumber);
        }

        /// <summary>
        /// The gate's data for the popup: this level, its chapter and its costs from the level data.
        /// </summary>
        public HeroicMemoryConfiguration BuildConfiguration()
        {
            HeroicMemoryConfiguration config = new HeroicMemoryConfiguration();
            config.chapterName = ChapterName;
            config.progressionName = "coreMemories";
            config.levelNumber = levelNumber;
            config.keysToUnlock = KeysToUnlock;
            config.isFromOtherChapter = false;
            config.disableClosing = heroicMemoryConfiguration.disableClosing;
            config.mapAnchor = heroicMemoryConfiguration.mapAnchor != null ? heroicMemoryConfiguration.mapAnchor : transform;
            config.offset3D = heroicMemoryConfiguration.offset3D;
            config.prefab = heroicMemoryConfiguration.prefab;

            object gameLevels = Singleton<DordaTo>.Instance.gameLevels;
            int hardCoinsCost = heroicMemoryConfiguration.hardCoinsToUnlock;
            config.canBuyWithHardCoins = gameLevels != null
                ? LevelDataController.IsPlanetLevelCanBuyWithHardCoins(gameLevels, ChapterName, levelNumber - 1, out hardCoinsCost)
                : heroicMemoryConfiguration.canBuyWithHardCoins;
            config.hardCoinsToUnlock = hardCoinsCost;
            return config;
        }
    }
}
