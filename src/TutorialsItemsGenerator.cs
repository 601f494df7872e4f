/*
 * Creates tutorial item prefabs when a scene loads, when a planet map starts loading or when a
 * match-3 level loads, but only after it has been activated. Each trigger gets a list of prefab
 * names, from the game configuration for scenes or from level data for maps and levels.
 * LoadTutorialItems then starts one coroutine per name, which fetches the prefab from Resources or
 * from a bundle named after the scene, planet or chapter. A fetched prefab is instantiated only if
 * it has an AbstractTutorialItem, has not been executed before and is not already in the
 * TutorialsManager on this object.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using ObnoNex.AppManager;
using ObnoNex.Utils;
using ObnoNex.blackBoard;
using ObnoNex.DroidBay;
using Core.Json.Levels;
using ElmeNex.Core.Utils;


public class TutorialsItemsGenerator : MonoBehaviour 
{
	private const string TUTORIALS_ITEMS_ASSET_BUNDLE = "tutorials";

	/// <summary>
	/// Starts false, so nothing is generated until InitComponent or Activate is called; Deactivate
	/// stops later triggers but not loads already under way.
	/// </summary>
	private bool active = false;
	private TutorialsManager tutorialsManager = null;

	private void Awake()
	{
		Match3Logic.OnLevelLoaded += HandleOnLevelLoaded;
		SceneManager.sceneLoaded += HandleSceneLoaded;
		DroidBayFSM.OnStartLoadingPlanet += HandleOnStartLoadingPlanet;
		// Expects a TutorialsManager on the same GameObject; without one, GenerateTutorialItem
		// drops every item.
		tutorialsManager = this.GetComponent<TutorialsManager>();
	}

	private void OnDestroy()
	{
		Match3Logic.OnLevelLoaded -= HandleOnLevelLoaded;
		SceneManager.sceneLoaded -= HandleSceneLoaded;
		DroidBayFSM.OnStartLoadingPlanet -= HandleOnStartLoadingPlanet;
	}

	public void InitComponent()
	{
		active = true;
	}

	public void Activate()
	{
		active = true;
	}

	public void Deactivate()
	{
		active = false;
	}

	private void HandleSceneLoaded(Scene scene, LoadSceneMode mode)
	{
		this.StartCoroutine(ManageSceneGeneration(scene));
	}


	private void HandleOnStartLoadingPlanet(string planet)
	{
		this.StartCoroutine(ManageMapGeneration(planet));
	}


	private IEnumerator ManageSceneGeneration(Scene scene)
	{
		// The checks run at the end of the frame, so an Activate call made in the same frame as
		// the scene load still counts.
		yield return new WaitForEndOfFrame();

		// If is not active, it not generate anything.
		if(!active)
		{
			yield break;
		}

		if(!DordaTo.IsInstanceValid || DordaTo.Instance.configuration == null || DordaTo.Instance.configuration.tutorials == null)
		{
			yield break;
		}

		string sceneName = scene.name;
		List<string> prefabNames = DordaTo.Instance.configuration.tutorials.GetTutorialsForScene(sceneName);
		if(prefabNames == null)
		{
			yield break;
		}

		LoadTutorialItems(sceneName, prefabNames);
	}

	
	private IEnumerator ManageMapGeneration(string planet)
	{
		yield return new WaitForEndOfFrame();
		
		// If is not active, it not generate anything.
		if(!active)
		{
			yield break;
		}

		if(!BlackBoard.IsInstanceValid)
		{
			yield break;
		}

		List<string> prefabNames = LevelDataController.GetMapTutorialNamesInChapter(DordaTo.Instance.gameLevels, planet);
		if(prefabNames == null)
		{
			yield break;
		}

		LoadTutorialItems(planet, prefabNames);
	}


	private void HandleOnLevelLoaded()
	{
		// Level tutorials are looked up from the current blackboard chapter, level number and
		// difficulty.
		ManageLevelGeneration(BlackBoard.Instance.chapterName, "coreMemories", BlackBoard.Instance.LevelNumber, (int)BlackBoard.Instance.Difficulty);
	}


	/// <param name="chapterName">Chapter name.</param>
	/// <param name="levelNumber">Level number.</param>
	private void ManageLevelGeneration(string chapterName, string progressionName, int levelNumber, int difficulty)
	{
		// If is not active, it not generate anything.
		if(!active)
		{
			return;
		}

		if(!DordaTo.IsInstanceValid)
		{
			return;
		}

		// The level number is passed minus one, so level 5 is requested as 4.
		List<string> prefabNames = LevelDataController.GetTutorialNamesInLevel(DordaTo.Instance.gameLevels, chapterName, levelNumber - 1, difficulty);
		// The manager's flag is set on every level load: true only for a non-empty list, false for
		// an empty or null one.
		if(prefabNames != null)
		{
			DordaTo.Instance.tutorialsManager.currentLevelHasTutorials = !(prefabNames.Count == 0);
		}
		

		if(prefabNames == null)
		{
			DordaTo.Instance.tutorialsManager.currentLevelHasTutorials = false;
			return;
		}
		
		// The chapter name also serves as the bundle folder for these items.
		LoadTutorialItems(chapterName, prefabNames);
	}

	private bool ThereIsAnyTutorialItemInScene()
	{
		AbstractTutorialItem tutorialItem = FindObjectOfType<AbstractTutorialItem>();
		return tutorialItem != null;
	}

	private void GenerateTutorialItems(List<AbstractTutorialItem> tutorialItems)
	{
		if(tutorialItems == null)
		{
			return;
		}

		for(int i = 0; i < tutorialItems.Count; i++)
		{
			GenerateTutorialItem(tutorialItems[i]);
		}
	}


	private void GenerateTutorialItem(AbstractTutorialItem item)
	{
		if(item == null)
		{
			return;
		}

		// Do not add tutorial items that have been executed before.
		if(GetExecuted(item))
		{
			return;
		}

		if(tutorialsManager == null)
		{
			return;
		}

		// Do not add tutorial items that are already in the queue.
		if(tutorialsManager.HasItemGameObject(item.gameObject))
		{
			return;
		}
		
		// Generates the item.
		Instantiate(item.gameObject);
	}
	
	private bool GetExecuted(AbstractTutorialItem item)
	{
		if(item == null)
		{
			return false;
		}

		if(tutorialsManager == null)
		{
			return false;
		}

		// A grouped item counts as executed when its group has run, so one executed group hides
		// every item that shares its groupId; an ungrouped item matches on either its ItemId or
		// its GameObject name.
		if(!string.IsNullOrEmpty(item.groupId))
		{
			return tutorialsManager.HasBeenExecutedTutorialGroup(item.groupId.ToString());
		}

		return tutorialsManager.HasBeenExecutedTutorialItem(item.ItemId) 
						|| tutorialsManager.HasBeenExecutedTutorialItem(item.gameObject.name);
	}

	private void LoadTutorialItems(string folder, List<string> prefabNames)
	{
		// An empty folder skips the whole list, while empty names are skipped one at a time.
		if(string.IsNullOrEmpty(folder))
		{
			return;
		}

		for(int i = 0; i < prefabNames.Count; i++)
		{
			string assetName = prefabNames[i];
			if(string.IsNullOrEmpty(assetName))
			{
				continue;
			}

			// Each name loads in its own coroutine, so items may finish loading, and be
			// instantiated, in a different order than listed.
			string bundle = GetBundle(folder);
			this.StartCoroutine(LoadTutorialItemFromAssetBundle(bundle, assetName));
		}
	}

	private string GetBundle(string folder)
	{
		// All whitespace is removed, not only the ends, and the result is lowercased: folder
		// "Chapter 2" becomes "tutorials/chapter2".
		string noWhitespaces = Regex.Replace(folder, @"\s+", string.Empty).Trim().ToLower();
		return TUTORIALS_ITEMS_ASSET_BUNDLE + "/" + noWhitespaces;
	}

	private IEnumerator LoadTutorialItemFromAssetBundle(string bundle, string itemName)
	{
		GameObject prefab = null;
		// Excluded bundles load the prefab from Resources by item name alone, ignoring the bundle
		// path.
		if (DordaTo.Instance.configuration.assetBundles.IsTutorialExcluded(bundle)) {
			// This bundle is not used anymore, so load directly from resources.
			prefab = Resources.Load(itemName) as GameObject;
		} else {
			// Workaround: wait until the asset bundles system is initialized.
			while(!GalsaTec.Instance.ManifestDownloaded && !GalsaTec.SimulateAssetBundleInEditor)
			{
				// Polls every 0.1 seconds until the bundle manifest is downloaded, unless bundles
				// are simulated in the editor; the loop has no time limit.
				yield return new WaitForSeconds(0.1f);
			}
			// On a restart the asset is loaded synchronously; otherwise the coroutine waits for
			// the async load, whose callback fills prefab.
			if(BlackBoard.Instance.isRestart) {
				prefab = GalsaTec.Instance.LoadAsset<GameObject> (bundle, itemName, null);
			} else {
				yield return RenneZoUtils.Instance.WaitGetAssetFromBundleAsync<GameObject>(bundle, itemName, (GameObject obj) => {
					prefab = obj;
				});
			}
		}

		// A failed load, or a prefab without an AbstractTutorialItem, is dropped without any
		// message.
		if(prefab == null)
		{
			yield break;
		}

		AbstractTutorialItem tutorialItem = prefab.GetComponent<AbstractTutorialItem>();
		if(tutorialItem == null)
		{
			yield break;
		}

		GenerateTutorialItem(tutorialItem);
	}
}
