/*
 * Answers questions about the asset bundle section of the JSON data: which characters, atlases,
 * tutorials, layouts, prefabs and rewards stay out of bundles, which bundles exist and their
 * sizes, and which bundles each chapter needs. It also records chapters whose bundles are all
 * present in an in-memory list. AutoLoadBundles asks the bundles controller on the DordaTo
 * instance to load bundles for the current map and for chapters the player has unlocked.
 */
using System.Collections.Generic;
using UnityEngine;
using JsonFx.Json;
using AssetBundles;
using ObnoNex.AppManager;
using System.Linq;
using ElmeNex.Core.Utils;

namespace Core.Json.Areas
{
    public class AssetsBundles
    {
        private AssetsBundleJson assetsbundles;

        /// <summary>
        /// Created lazily by IsChapterLoaded or AddChapterLoaded with "Jakku" already in it, so
        /// that chapter counts as loaded from the start; the list is held only in memory.
        /// </summary>
        private List<string> chaptersDownloaded;

        public AssetsBundles(AssetsBundleJson data)
        {
            assetsbundles = data;
        }


        public bool IsCharacterExcluded(string bundle)
        {
            // The name is lowercased and then compared exactly, so a match needs a lowercase entry
            // in the JSON list; e.g. "Luke" matches an entry "luke" but not one written "Luke".
            // The other exclusion checks below work the same way.
            bundle = bundle.ToLower();

            for (int i = 0; i < assetsbundles.charactersExcludedFromBundles.Count; i++)
            {
                if (assetsbundles.charactersExcludedFromBundles[i] == bundle)
                {
                    return true;
                }
            }

            return false;
        }

        public bool IsAtlasExcluded(string bundle)
        {
            // A null name or missing data logs an error and counts as not excluded.
            if (bundle == null)
            {
                Debug.LogError("[AssetBundles] Bundle is null");
                return false;
            }

            if (assetsbundles == null)
            {
                Debug.LogError("[AssetBundles] assetsbundles is null");
                return false;
            }

            if (assetsbundles.AtlasExcludedFromBundles == null)
            {
                Debug.LogError("[AssetBundles] assetsbundles.AtlasExcludedFromBundles is null");
                return false;
            }

            bundle = bundle.ToLower();

            for (int i = 0; i < assetsbundles.AtlasExcludedFromBundles.Count; i++)
            {
                if (assetsbundles.AtlasExcludedFromBundles[i] == bundle)
                {
                    return true;
                }
            }

            return false;
        }

        public bool IsTutorialExcluded(string bundle)
        {
            bundle = bundle.ToLower();

            for (int i = 0; i < assetsbundles.TutorialsExcludedFromBundles.Count; i++)
            {
                if (assetsbundles.TutorialsExcludedFromBundles[i] == bundle)
                {
                    return true;
                }
            }

            return false;
        }

        public bool IsLayoutExcluded(string bundle)
        {
            bundle = bundle.ToLower();

            for (int i = 0; i < assetsbundles.LayoutsExcludedFromBundles.Count; i++)
            {
                if (assetsbundles.LayoutsExcludedFromBundles[i] == bundle)
                {
                    return true;
                }
            }

            return false;
        }

        public bool IsPrefabsExcluded(string bundle)
        {
            bundle = bundle.ToLower();

            for (int i = 0; i < assetsbundles.prefabsExcludedFromBundles.Count; i++)
            {
                if (assetsbundles.prefabsExcludedFromBundles[i] == bundle)
                {
                    return true;
                }
            }

            return false;
        }

        public bool IsRewardExcluded(string bundle)
        {
            bundle = bundle.ToLower();

            for (int i = 0; i < assetsbundles.RewardsExcludedFromBundles.Count; i++)
            {
                if (assetsbundles.RewardsExcludedFromBundles[i] == bundle)
                {
                    return true;
                }
            }

            return false;
        }


        public List<SoundManagerFabric.AudioAssetData> GetSFXBundles()
        {
            return assetsbundles.SFXBundles;
        }

        public string[] GetBundlesToDownload()
        {
        
         // Projects each entry to its name only; sizes are looked up separately through
         // GetSizeOfABundle.
         return assetsbundles.bundlesToDownload.Select(p => p.name).ToArray();
        }

        /// <summary>
        /// The name comparison is exact; an unknown name returns 0, the same value as a bundle
        /// listed with zero size.
        /// </summary>
        public long GetSizeOfABundle(string bundle)
        {
          
            for (int i = 0; i < assetsbundles.bundlesToDownload.Count; i++)
            {
                if (assetsbundles.bundlesToDownload[i].name == bundle)
                {
                    return assetsbundles.bundlesToDownload[i].size;
                }
            }

            return 0;
            
        }

        /// <summary>
        /// Returns the bundle list of the first chapter entry whose name matches exactly, or null
        /// when no chapter matches.
        /// </summary>
        public string[] GetBundlesNeeded(string chapter) 
        {
            
            for (int i = 0; i < assetsbundles.bundlesPerPlanets.Count; i++)
            {
                if (assetsbundles.bundlesPerPlanets[i].name == chapter)
                {
                    return assetsbundles.bundlesPerPlanets[i].bundlesNeeded;
                }
            }
            return null;
        }

        public bool IsChapterLoaded(string chapter)
        {
            if(chaptersDownloaded == null)
            {
                chaptersDownloaded = new List<string>();
                chaptersDownloaded.Add("Jakku");
            }

            return chaptersDownloaded.Contains(chapter);
        }

        public void AddChapterLoaded(string chapter)
        {
            if(chaptersDownloaded == null)
            {
                chaptersDownloaded = new List<string>();
                chaptersDownloaded.Add("Jakku");
            }

            if(!chaptersDownloaded.Contains(chapter))
                 chaptersDownloaded.Add(chapter);
        }

        public List<BundlesPerPlanet> GetAllBundlesPerChapter()
        {
            return assetsbundles.bundlesPerPlanets; 
        }

        public BundlesPerPlanet GetBundlesPerChapter(string chapter)
        {
            for (int i = 0; i < assetsbundles.bundlesPerPlanets.Count; i++)
            {
                if (assetsbundles.bundlesPerPlanets[i].name == chapter)
                {
                    return assetsbundles.bundlesPerPlanets[i];
                }
            }
            return null;
        }

        /// <summary>
        /// Checks the bundles in order and stops at the first one not yet downloaded, opening the
        /// download view for it and returning true. The chapter is recorded as loaded only when
        /// every listed bundle is present. A null or empty list returns false without recording the
        /// chapter.
        /// </summary>
        public bool NeedDownloadPlanetAssets(string chapter, string[] bundlesNeeded)
        {
            if (bundlesNeeded == null || bundlesNeeded.Length == 0)
                return false;

            foreach (string BundlesNeeded in bundlesNeeded)
            {
                if (!DordaTo.Instance.externalDataController.bundlesController.IsBundleDownloaded(BundlesNeeded))
                {
                    AssetBundleDownloadManager.LaunchView(BundlesNeeded);
                    return true;
                }
            }
            AddChapterLoaded(chapter);
            return false;
        }

        public void AutoLoadBundles()
        {
            string currentMap =  DordaTo.Instance.memoryCard.user.GetCurrentMap();

            List<BundlesPerPlanet> all = GetAllBundlesPerChapter();

            foreach (BundlesPerPlanet per in all)
            {

              // Chapters without an unlock rule are skipped here; the current map's bundles are
              // loaded further down regardless.
              if (string.IsNullOrEmpty(per.chapterToUnlock))
                {
                    continue;
                }

                // Bundles for another chapter load once the farthest finished "coreMemories" level
                // of the unlocking chapter reaches one below the unlock level; e.g.
                // levelNumberToUnlock 5 triggers once level 4 is finished.
                if (currentMap != per.name && DordaTo.Instance.memoryCard.planetProgression.FarthestLevelFinished(per.chapterToUnlock, "coreMemories") >= (per.levelNumberToUnlock - 1))
                {
                    DordaTo.Instance.externalDataController.bundlesController.LoadBundles(per.bundlesNeeded);
                }

            }

            // The current map's bundles are loaded whether or not it has an unlock rule, as long
            // as it has an entry.
            BundlesPerPlanet current = GetBundlesPerChapter(currentMap);

            if (current != null)
            {
                DordaTo.Instance.externalDataController.bundlesController.LoadBundles(GetBundlesPerChapter(currentMap).bundlesNeeded);
            }
        }
    }
}
