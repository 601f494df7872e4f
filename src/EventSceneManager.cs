/*
 * Brings up the event map scene: it opens or initialises the main map window, then runs one
 * coroutine that loads the event's prefabs and images one after another and stores each in the
 * events controller held by DordaTo. Each load step is awaited before the next starts. The
 * checkpoint reward map prefabs come after the UI assets, and the event's main prefab is
 * instantiated last. InitComponent does the DordaTo setup first, or waits for DordaTo's ready
 * event and then continues along the same path.
 */
using System.Collections;
using System.Collections.Generic;
using Core.Json.Levels;
using ElmeNex.Core.Utils;
using ObnoNex.AppManager;
using ObnoNex.blackBoard;
using ObnoNex.RewardsSystem;
using ObnoNex.Utils;
using UnityEngine;

public class EventSceneManager : MonoBehaviour
{
	/// <summary>
	/// Goes straight to the window and bundle setup. InitComponent is not called from here.
	/// </summary>
	void Awake()
	{
		InitAwake();
	}

	/// <summary>
	/// Runs the event setup only when DordaTo is ready. Otherwise it subscribes to the ready
	/// event and starts DordaTo, and HandleOnDordaToReady comes back here.
	/// </summary>
	void InitComponent()
	{
		// Ready path: registers the scene with the events controller, records the current map from
		// the BlackBoard chapter name and hooks up reward collection before the window and bundle
		// setup runs.
		if (Singleton<DordaTo>.IsInstanceValid && DordaTo.isReady)
		{
			Singleton<DordaTo>.Instance.eventsController.EventLoadedInDevelopmentScene();

			Singleton<DordaTo>.Instance.memoryCard.user.SetCurrentMap(Singleton<BlackBoard>.Instance.chapterName);
			Singleton<DordaTo>.Instance.eventsController.SubscribeToMissionCollectRewardProcess();

			// Adds the coreMemories progression entry only once per event chapter and saves at
			// once, so a later run finds the entry and skips the save.
			if (!Singleton<DordaTo>.Instance.memoryCard.eventProgression.ExistProgression(Singleton<DordaTo>.Instance.eventsController.CurrentEventChapterName, "coreMemories"))
			{
				Singleton<DordaTo>.Instance.memoryCard.eventProgression.AddProgression(Singleton<DordaTo>.Instance.eventsController.CurrentEventChapterName, "coreMemories");
				Singleton<DordaTo>.Instance.SaveGame(false, null);
			}

			InitAwake();
		}
		else
		{
			// Subscribes before starting DordaTo, so a ready event raised during InitDordaTo is
			// still caught. OnDestroy removes the handler if this object goes away first.
			DordaTo.OnDordaToReady += HandleOnDordaToReady;
			Singleton<DordaTo>.Instance.InitDordaTo();
		}
	}

	void InitAwake()
	{
		// An already initialised window manager is reused and navigates to the main map. Otherwise
		// Init sets it up with the main map as its window.
		if (Singleton<WindowManager>.Instance.Initialized)
		{
			Singleton<WindowManager>.Instance.NavigateTo(WindowId.MapMain, null, NavigationActionPriority.ExecuteIfReady);
		}
		else
		{
			Singleton<WindowManager>.Instance.Init(WindowId.MapMain);
		}

		// The loading runs as a coroutine on this component, so it stops if the component's object
		// is destroyed.
		StartCoroutine(BundleManagement());
	}

	IEnumerator BundleManagement()
	{
		// Each yield waits for the wrapper coroutine, so assets load strictly in this order. A
		// missing asset only logs an error, leaves the controller field unchanged, and loading
		// goes on.
		yield return StartCoroutine(WaitGetAssetFromBundleAsync(Singleton<DordaTo>.Instance.eventsController.Bundle
			, "Event_NodeMap"
			, (GameObject go) =>
			{
				if (go != null)
				{
					Singleton<DordaTo>.Instance.eventsController.nodeMap = go;
				}
				else
				{
					Debug.LogError("Event_NodeMap is null");
				}
			}));

		yield return StartCoroutine(WaitGetAssetFromBundleAsync(Singleton<DordaTo>.Instance.eventsController.Bundle
			, "Event_NodeMap_Checkpoint"
			, (GameObject go) =>
			{
				if (go != null)
				{
					Singleton<DordaTo>.Instance.eventsController.nodeMapCheckpoint = go;
				}
				else
				{
					Debug.LogError("Event_NodeMap_Checkpoint is null");
				}
			}));

		yield return StartCoroutine(WaitGetAssetFromBundleAsync(Singleton<DordaTo>.Instance.eventsController.Bundle
			, "Event_NodeUI"
			, (GameObject go) =>
			{
				if (go != null)
				{
					Singleton<DordaTo>.Instance.eventsController.nodeUI = go;
				}
				else
				{
					Debug.LogError("Event_NodeUI is null");
				}
			}));

		yield return StartCoroutine(WaitGetAssetFromBundleAsync(Singleton<DordaTo>.Instance.eventsController.Bundle
			, "EventRules_Content"
			, (GameObject go) =>
			{
				if (go != null)
				{
					Singleton<DordaTo>.Instance.eventsController.eventRulesContent = go;
				}
				else
				{
					Debug.LogError("EventRules_Content is null");
				}
			}));

		yield return StartCoroutine(WaitGetAssetFromBundleAsync(Singleton<DordaTo>.Instance.eventsController.Bundle
			, "EventTryAgain_Content"
			, (GameObject go) =>
			{
				if (go != null)
				{
					Singleton<DordaTo>.Instance.eventsController.eventTryAgainContent = go;
				}
				else
				{
					Debug.LogError("EventTryAgain_Content is null");
				}
			}));

		yield return StartCoroutine(WaitGetAssetFromBundleAsync(Singleton<DordaTo>.Instance.eventsController.Bundle
			, "Line_Renderer_Path_On"
			, (GameObject go) =>
			{
				if (go != null)
				{
					Singleton<DordaTo>.Instance.eventsController.lineRendererOn = go;
				}
				else
				{
					Debug.LogError("Line_Renderer_Path_On is null");
				}
			}));

		yield return StartCoroutine(WaitGetAssetFromBundleAsync(Singleton<DordaTo>.Instance.eventsController.Bundle
			, "Line_Renderer_Path_Off"
			, (GameObject go) =>
			{
				if (go != null)
				{
					Singleton<DordaTo>.Instance.eventsController.lineRendererOff = go;
				}
				else
				{
					Debug.LogError("Line_Renderer_Path_Off is null");
				}
			}));

		// Loaded as a texture and wrapped in a sprite covering the whole image with a centred
		// pivot. For example, a 256 by 128 texture gives a rect of 256 by 128 with pivot (0.5,
		// 0.5).
		yield return StartCoroutine(WaitGetAssetFromBundleAsync(Singleton<DordaTo>.Instance.eventsController.Bundle
			, "EventComingSoon"
			, (Texture2D sprite) =>
			{
				if (sprite != null)
				{
					Singleton<DordaTo>.Instance.eventsController.comingSoonImage = Sprite.Create(sprite, new Rect(0f, 0f, sprite.width, sprite.height), new Vector2(.5f, .5f));
				}
				else
				{
					Debug.LogError("EventComingSoon is null");
				}
			}));

		yield return StartCoroutine(WaitGetAssetFromBundleAsync(Singleton<DordaTo>.Instance.eventsController.Bundle
			, "EventUnlocked"
			, (Texture2D sprite) =>
			{
				if (sprite != null)
				{
					Singleton<DordaTo>.Instance.eventsController.unlockedImage = Sprite.Create(sprite, new Rect(0f, 0f, sprite.width, sprite.height), new Vector2(.5f, .5f));
				}
				else
				{
					Debug.LogError("EventUnlocked is null");
				}
			}));

		yield return StartCoroutine(WaitGetAssetFromBundleAsync(Singleton<DordaTo>.Instance.eventsController.Bundle
			, "CharacterLocked_Content"
			, (GameObject go) =>
			{
				if (go != null)
				{
					Singleton<DordaTo>.Instance.eventsController.characterLockedContent = go;
				}
				else
				{
					Debug.LogError("CharacterLocked_Content is null");
				}
			}));

		yield return StartCoroutine(WaitGetAssetFromBundleAsync(Singleton<DordaTo>.Instance.eventsController.Bundle
			, "CharacterLevelUp_Content"
			, (GameObject go) =>
			{
				if (go != null)
				{
					Singleton<DordaTo>.Instance.eventsController.characterLevelUpContent = go;
				}
				else
				{
					Debug.LogError("CharacterLevelUp_Content is null");
				}
			}));

		yield return StartCoroutine(LoadMapRewards());

		// The main event prefab is instantiated only after every earlier load step, reward prefabs
		// included, has finished.
		yield return StartCoroutine(WaitGetAssetFromBundleAsync(Singleton<DordaTo>.Instance.eventsController.Bundle
			, "event_main"
			, (GameObject go) =>
			{
				if (go != null)
				{
					var main = Instantiate(go);
				}
				else
				{
					Debug.LogError("event_main is null");
				}
			}));
	}

	/// <summary>
	/// Loads an asset of the event bundle; a bundle the configuration excludes ships its assets in
	/// Resources.
	/// </summary>
	IEnumerator WaitGetAssetFromBundleAsync<T>(string bundle, string assetName, System.Action<T> callback) where T : Object
	{
		// For an excluded bundle the asset comes from Resources synchronously, and the callback
		// runs before this coroutine yields at all. Resources.Load gives null for a missing name,
		// which the callbacks' null checks then log.
		if (Singleton<DordaTo>.Instance.configuration.assetBundles.IsPrefabsExcluded(bundle))
		{
			callback(Resources.Load<T>(assetName));
		}
		else
		{
			yield return StartCoroutine(Singleton<StarWarsUtils>.Instance.WaitGetAssetFromBundleAsync(bundle, assetName, callback));
		}
	}

	IEnumerator LoadMapRewards()
	{
		// Cleared first so that a repeated load holds only the current chapter's rewards.
		Singleton<DordaTo>.Instance.eventsController.rewards.Clear();
		List<string> rewardsMapAssets = new List<string>();
		int nodeCount = Singleton<DordaTo>.Instance.configuration.progression.GetNodeCount(Singleton<DordaTo>.Instance.eventsController.CurrentEventChapterName);
		for (int i = 0; i < nodeCount; i++)
		{
			bool isCheckpoint = LevelDataController.IsEventLevelCheckPoint(Singleton<DordaTo>.Instance.gameLevels, Singleton<DordaTo>.Instance.eventsController.CurrentEventChapterName, i);
			List<List<Reward>> rewardsNode = LevelDataController.GetEventLevelRewards(Singleton<DordaTo>.Instance.gameLevels, Singleton<DordaTo>.Instance.eventsController.CurrentEventChapterName, i);
			// Only checkpoint nodes with rewards count, and each adds the name of the first reward
			// in its first reward group. For example, with five nodes where nodes 2 and 4 are
			// checkpoints with rewards, the list holds two names.
			if (isCheckpoint && rewardsNode != null && rewardsNode.Count > 0)
			{
				rewardsMapAssets.Add(rewardsNode[0][0].name);
			}
		}

		bool canContinue = true;

		foreach (string rewardsMapAsset in rewardsMapAssets)
		{
			{
				var box = Singleton<DordaTo>.Instance.itemController.GetBox(rewardsMapAsset);
				// Reset before each load; the callback sets it back. The loop below polls once per
				// frame until then, which keeps the reward loads one at a time.
				canContinue = false;
								
				// The map version of a reward is its box's prefab name plus _Map, so Crate becomes
				// Crate_Map. It is loaded from the box's bundle name in lower case.
				string prefab = box.prefabName + "_Map";
				
				Singleton<StarWarsUtils>.Instance.GetAssetFromBundleAsync(box.assetBundle.ToLower()
					, prefab
					, (GameObject go) =>
				{
					if (go != null)
					{
						// Two checkpoints can share a reward name. The first loaded prefab is kept
						// and later ones are dropped.
						if (!Singleton<DordaTo>.Instance.eventsController.rewards.ContainsKey(rewardsMapAsset))
						{
							Singleton<DordaTo>.Instance.eventsController.rewards.Add(rewardsMapAsset, go);
						}
					}
					else
					{
						Debug.LogError(box.prefabName + "_Map is null");
					}

					canContinue = true;
				});
			}
			// If the callback already ran synchronously, the flag is true here and no frame is
			// spent waiting.
			while (!canContinue)
			{
				yield return null;
			}
		}
	}

	void OnDestroy()
	{
		// Removes the handler in case DordaTo becomes ready after this object is gone.
		DordaTo.OnDordaToReady -= HandleOnDordaToReady;
	}

	void HandleOnDordaToReady()
	{
		// Unsubscribes first so the handler runs once per subscription. InitComponent then checks
		// readiness again.
		DordaTo.OnDordaToReady -= HandleOnDordaToReady;
		InitComponent();
	}
}
