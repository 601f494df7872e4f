/*
 * Grants soft coins for a reward, then plays a particle that flies from the played level's map
 * button to the next heroic level button on the map or to a shard icon in the UI. Execute picks
 * the route from animationMode. Both routes gift the coins, remove the inbox reward and save
 * before any animation, and wrap the animation in LaunchInitAsyncExecution and
 * LaunchFinishAsyncExecution. The map route is a coroutine chain: MoveParticles lifts the
 * particle, MoveToHeroic arcs it to the heroic button and may pan the camera, and LaunchParticle
 * spawns the collect effect and may pan back. The waiting chain watches the shared animationEnded
 * flag to know when that sequence is over.
 */
using DG.Tweening;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Core.PathCore;
using DG.Tweening.Plugins.Options;
using ElmeNex.Core.Utils;
using ObnoNex;
using ObnoNex.Ads;
using ObnoNex.AppManager;
using ObnoNex.blackBoard;
using ObnoNex.Maps;
using ObnoNex.Maps.Bases;
using ObnoNex.Maps.Bases.Abstract;
using ObnoNex.UI.Windows;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace ObnoNex.RewardsSystem.Rewards
{
    public class SoftCoinsReward : RewardBehaviour
    {
		/// <summary>
		/// A public static field, so any code can assign or clear it. It is invoked at the end of
		/// the popup chain and when the UI-route tween completes.
		/// </summary>
		public static Action OnMemoryShardRewardReached;
		/// <summary>
		/// Raised on the map routes as soon as the particle is launched, and on the UI route only
		/// when the tween completes.
		/// </summary>
		public static event Action OnAddedMemoryShard;

		#region Inspector

		/// <summary>
		/// particle is the prefab spawned on every route. When the level was won, its local
		/// rotation is reused for the spawned copy.
		/// </summary>
		[Header("References")]
		[SerializeField] GameObject particle;
		/// <summary>
		/// Spawned at the raised heroic point when the arc ends.
		/// </summary>
		[SerializeField] GameObject particleCollect;

		[Header("Settings")]
		[SerializeField] float delayTime;
		[SerializeField] float timeToReach;

		/// <summary>
		/// Any value other than the two handled cases makes Execute return false without granting
		/// anything.
		/// </summary>
		public MemoryShardRewardAnimationMode animationMode = MemoryShardRewardAnimationMode.GO_TO_UI;
		/// <summary>
		/// The normal chain passes this flag both as the pan to the heroic button and as the pan
		/// back. The popup chain forces it to true.
		/// </summary>
		public bool moveCameraInNormalLogic = true;
		#endregion

		#region Private_Fields
		/// <summary>
		/// Set by the map chains and used by LaunchParticle to pan the camera back to this node.
		/// Locals with the same name shadow it in the check methods and in Execute_GoToUI.
		/// </summary>
		int currentLevel;
		/// <summary>
		/// Cleared when a chain starts. It is set by LaunchParticle when there is no camera return,
		/// or by AfterReturnToNode_OnAutoMovingEnded after the return pan. The chains poll it each
		/// frame.
		/// </summary>
		bool animationEnded;
		/// <summary>
		/// Captured in MoveToHeroic, and only when the path drawer is a PathDrawerPlanet. The popup
		/// chain uses it to open the key request.
		/// </summary>
		HeroicLevelButton heroicLevelButton;
		TutorialsManager tutorialsManager;
		#endregion

		#region 
		public override bool Execute(string location, Reward reward)
		{
			switch (animationMode) {
				case MemoryShardRewardAnimationMode.GO_TO_NODE:
					return Execute_GoToNode(location, reward);
				case MemoryShardRewardAnimationMode.GO_TO_UI:
					return Execute_GoToUI(location, reward);
				default:
					return false;
			}
		}

		/// <summary>
		/// Starts the popup chain directly, with no coin grant, inbox removal, save or
		/// LaunchInitAsyncExecution.
		/// </summary>
		public bool ExecuteForTutorial()
		{
			StartCoroutine(GoToNode_LogicChainOpenMemoryInfoPopUp());
			return true;
		}

		// RULES: For shards placed in the map (rewards given for finishing levels)
		bool Execute_GoToNode(string location, Reward reward)
		{
			// The grant and save happen before any coroutine starts, so the reward is stored
			// regardless of how the animation plays out.
			DordaTo.Instance.paymentsManager.GiftSoftCoins(reward.quantity);
			DordaTo.Instance.memoryCard.inbox.RemoveReward(location, reward.name);
			DordaTo.Instance.SaveGame();

			LaunchInitAsyncExecution();

			// The popup chain runs only when one of the checks passes and the current map is
			// "Jakku". Every other case takes the normal chain.
			if (IsFirstLevelButtonWithKeyAfterHeroic() || IsNextButtonHeroic()) {
				if (DordaTo.Instance.memoryCard.user.GetCurrentMap() == "Jakku") {
					StartCoroutine(GoToNode_LogicChainOpenMemoryInfoPopUp());
				} else {
					StartCoroutine(GoToNode_LogicChainNormal());
				}
			} else {
				StartCoroutine(GoToNode_LogicChainNormal());
			}

			return true;
		}

		/// <summary>
		/// Walks back from the played level toward index 0. Index 0, or a heroic button at the
		/// played level, gives true. Otherwise the first earlier button that is heroic gives true.
		/// An earlier level with a "MemoryDiscs" reward in any tier gives false first, even if that
		/// same button is heroic. Example: played index 5 is not heroic, index 4 has no MemoryDiscs
		/// and is not heroic, index 3 is heroic, so the result is true. With MemoryDiscs in index
		/// 4's tier2, the result is false.
		/// </summary>
		bool IsFirstLevelButtonWithKeyAfterHeroic()
		{
			int currentLevel;

			// A win takes LevelNumber minus one as the button index. Otherwise the farthest
			// finished level on this map is used.
			if (BlackBoard.Instance.isWin) { // el boton al que se ha jugado es la actual
				currentLevel = BlackBoard.Instance.LevelNumber - 1;
			} else { // el boton al que se ha jugado no es la actual
				currentLevel = DordaTo.Instance.memoryCard.GetProgression.FarthestLevelFinished(MapController.Instance.pathDrawer.name, "coreMemories");
			}

			if (currentLevel == 0) {
				return true;
			}

			AbstractLevelButton currentButton = MapController.Instance.pathDrawer.GetAbstractLevelButtonFromLevelIndex(currentLevel);

			// A missing button at the played index counts as false.
			if (currentButton == null) {
				return false;
			}

			if (currentButton is HeroicLevelButton) {
				return true;
			} else {
				for (int i = currentLevel - 1; i >= 0; --i) {
					AbstractLevelButton levelButton = MapController.Instance.pathDrawer.GetAbstractLevelButtonFromLevelIndex(i);

					// Gaps in the button list are skipped, and their rewards are not checked.
					if (levelButton == null) {
						continue;
					}

					Core.Json.Levels.PlanetLevel planetLevel = Core.Json.Levels.LevelDataController.GetPlanetLevel(DordaTo.Instance.gameLevels, MapController.Instance.pathDrawer.name, i);

					if (Core.Json.Levels.LevelDataController.GetPlanetReward(planetLevel.tier1, "MemoryDiscs") != null
						|| Core.Json.Levels.LevelDataController.GetPlanetReward(planetLevel.tier2, "MemoryDiscs") != null
						|| Core.Json.Levels.LevelDataController.GetPlanetReward(planetLevel.tier3, "MemoryDiscs") != null) {
						return false;
					}

					if (levelButton is HeroicLevelButton) {
						return true;
					}
				}
			}

			return false;
		}

		bool IsNextButtonHeroic()
		{
			int currentLevel;

			if (BlackBoard.Instance.isWin) { // el boton al que se ha jugado es la actual
				currentLevel = BlackBoard.Instance.LevelNumber - 1;
			} else { // el boton al que se ha jugado no es la actual
				currentLevel = DordaTo.Instance.memoryCard.GetProgression.FarthestLevelFinished(MapController.Instance.pathDrawer.name, "coreMemories");
			}

			// Looks only at the button one index past the played level. A missing button counts as
			// not heroic.
			AbstractLevelButton levelButton = MapController.Instance.pathDrawer.GetAbstractLevelButtonFromLevelIndex(currentLevel + 1);

			if (levelButton == null) {
				return false;
			}

			if (levelButton is HeroicLevelButton) {
				return true;
			}

			return false;
		}

		/// <summary>
		/// Locks both automatic and manual map movement for the whole animation and releases them
		/// only after animationEnded is set.
		/// </summary>
		IEnumerator GoToNode_LogicChainNormal()
		{
			int levelIndex = 0;
			Quaternion rotation = Quaternion.identity;

			if (MapController.IsInstanceValid) {
				MapController.Instance.lockAutoMove = true;
				MapController.Instance.lockMove = true;
			} else {
				Debug.LogError("MapFSM IS NO INSTANCED");
			}

			animationEnded = false;

			if (BlackBoard.Instance.isWin) { // el boton al que se ha jugado es la actual
				levelIndex = BlackBoard.Instance.LevelNumber - 1;
				rotation = particle.transform.localRotation;
			} else { // el boton al que se ha jugado no es la actual
				levelIndex = DordaTo.Instance.memoryCard.GetProgression.FarthestLevelFinished(MapController.Instance.pathDrawer.name, "coreMemories");
				rotation = Quaternion.identity;
			}

			currentLevel = levelIndex;
			AbstractLevelButton levelButton = MapController.Instance.pathDrawer.GetAbstractLevelButtonFromLevelIndex(levelIndex);

			// Waits a frame before polling the tutorial state, so a running tutorial delays the
			// particle until it ends.
			yield return new WaitForEndOfFrame();

			while (IsRunningTutorial()) {
				yield return null;
			}

			// Paired with EnableInput(this) in LaunchParticle.
			MapController.Instance.DisableInput(this);

			GameObject go = Instantiate(particle, levelButton.transform.position, rotation);
			go.transform.SetParent(this.transform);

			//Find heroic tower
			PathDrawerPlanet planetPathDrawer = MapController.Instance.pathDrawer as PathDrawerPlanet;
			Vector3 destination = Vector3.zero;

			// If the drawer is not a PathDrawerPlanet, destination stays at Vector3.zero.
			if (planetPathDrawer == null) {
				Debug.LogError("Path drawer is not PlanetPathDrawer or is null.");
			} else {
				destination = planetPathDrawer.NextHeroicLevelButton.transform.position;
			}

			Vector3 middlePoint = Vector3.Lerp(go.transform.position, destination, 0.5f);
			// The arc apex is the midpoint raised 3.6 units. Example: origin (0,0,0) and
			// destination (4,2,0) give a midpoint of (2,1,0), which becomes (2,4.6,0).
			middlePoint = new Vector3(middlePoint.x, middlePoint.y + 3.6f, middlePoint.z);

			MoveParticles(delayTime, timeToReach, go.transform, middlePoint, destination, moveCameraInNormalLogic, moveCameraInNormalLogic);

			AudioEventsBroadcaster.SendAudioEvent("UI_ShardReward_launched");

			if (OnAddedMemoryShard != null) {
				OnAddedMemoryShard();
			}

			// Destroys this whole GameObject 8 seconds after launch. OnDestroy stops all
			// coroutines, so the lift, arc, pans and the unlock below must finish within that
			// window.
			Destroy(gameObject, 8f);

			// Finishes the async execution right after launch, not when the animation ends.
			LaunchFinishAsyncExecution();

			while (!animationEnded) {
				yield return null;
			}

			if (MapController.IsInstanceValid) {
				MapController.Instance.lockAutoMove = false;
				MapController.Instance.lockMove = false;
			} else {
				Debug.LogWarning("MapFSM IS NO INSTANCED");
			}

			yield return null;
		}

		/// <summary>
		/// Unlike the normal chain, this locks only auto-move and does not wait for tutorials or a
		/// frame. It puts the particle on the "Background" layer and pans to the heroic button
		/// without returning, so LaunchParticle sets animationEnded itself.
		/// </summary>
		IEnumerator GoToNode_LogicChainOpenMemoryInfoPopUp()
		{
			int levelIndex = 0;
			Quaternion rotation = Quaternion.identity;
			MapController.Instance.lockAutoMove = true;
			moveCameraInNormalLogic = true;

			animationEnded = false;

			if (BlackBoard.Instance.isWin) { // el boton al que se ha jugado es la actual
				levelIndex = BlackBoard.Instance.LevelNumber - 1;
				rotation = particle.transform.localRotation;
			} else { // el boton al que se ha jugado no es la actual
				levelIndex = DordaTo.Instance.memoryCard.GetProgression.FarthestLevelFinished(MapController.Instance.pathDrawer.name, "coreMemories");
				rotation = Quaternion.identity;
			}

			currentLevel = levelIndex;
			AbstractLevelButton levelButton = MapController.Instance.pathDrawer.GetAbstractLevelButtonFromLevelIndex(levelIndex);
			MapController.Instance.DisableInput(this);

			GameObject go = Instantiate(particle, levelButton.transform.position, rotation);
			go.transform.SetParent(this.transform);

			LayerExtensions.SetLayerRecursively(go, LayerMask.NameToLayer("Background"));

			//Find heroic tower
			PathDrawerPlanet planetPathDrawer = MapController.Instance.pathDrawer as PathDrawerPlanet;
			Vector3 destination = Vector3.zero;

			if (planetPathDrawer == null) {
				Debug.LogError("Path drawer is not PlanetPathDrawer or is null.");
			} else {
				destination = planetPathDrawer.NextHeroicLevelButton.transform.position;
			}

			Vector3 middlePoint = Vector3.Lerp(go.transform.position, destination, 0.5f);
			middlePoint = new Vector3(middlePoint.x, middlePoint.y + 3.6f, middlePoint.z);

			MoveParticles(delayTime, timeToReach, go.transform, middlePoint, destination, true, false);

			AudioEventsBroadcaster.SendAudioEvent("UI_ShardReward_launched");

			if (OnAddedMemoryShard != null) {
				OnAddedMemoryShard();
			}

			Destroy(gameObject, 8f);
			LaunchFinishAsyncExecution();

			while (!animationEnded) {
				yield return null;
			}

			// Stays null when MoveToHeroic found no PathDrawerPlanet, and then no popup opens.
			if (heroicLevelButton != null) {
				heroicLevelButton.OpenMemoryKeyRequest(freePopUpOpening: true);
			}

			DordaTo.Instance.rewardController.CheckRewardsQuietly();

			if (OnMemoryShardRewardReached != null) {
				OnMemoryShardRewardReached();
			}

			// The refresh runs only when the current window is MapMain.
			if (WindowManager.IsInstanceValid && WindowManager.Instance.CurrentWindow.WindowId == WindowId.MapMain) {
				(WindowManager.Instance.CurrentWindow.WindowViewConfigurator as MapMainViewConfigurator).UpdateUI();
			}

			yield return null;
		}

		bool Execute_GoToUI(string location, Reward reward)
		{
			if (AdsManager.ShouldApplyDoubleReward() && reward.name == "MemoryDiscs") {
				// The multiplier applies only to "MemoryDiscs" rewards, and CeilToInt rounds up.
				// Example: quantity 5 with multiplier 1.5 gives 7.5, which becomes 8. The passed
				// Reward is modified in place, and the grant below uses the new value.
				reward.quantity = Mathf.CeilToInt((float)reward.quantity * DordaTo.Instance.configuration.settings.GetRewardMultiplier());
			}

			DordaTo.Instance.paymentsManager.GiftSoftCoins(reward.quantity);
			DordaTo.Instance.memoryCard.inbox.RemoveReward(location, reward.name);
			DordaTo.Instance.SaveGame();
			LaunchInitAsyncExecution();

			// With animations disabled, the grant and save still happen, and the async
			// execution finishes right away.
			if (disableAnimation) {
				LaunchFinishAsyncExecution();
				return true;
			}

			int currentLevel;

			if (BlackBoard.Instance.isWin) { // el boton al que se ha jugado es la actual
				currentLevel = BlackBoard.Instance.LevelNumber - 1;
			} else { // el boton al que se ha jugado no es la actual
				currentLevel = DordaTo.Instance.memoryCard.GetProgression.FarthestLevelFinished(MapController.Instance.pathDrawer.name, "coreMemories");
			}

			Camera UICamera = WindowManager.Instance.Canvas.worldCamera;
			Camera mapCamera = MapController.Instance.cameraMap;
			AbstractLevelButton levelButton = MapController.Instance.pathDrawer.GetAbstractLevelButtonFromLevelIndex(currentLevel);
			// Projects the button's map position to the screen with the map camera, then back into
			// the UI camera's world, so the particle starts over the button in the canvas space.
			Vector3 origin = UICamera.ScreenToWorldPoint(mapCamera.WorldToScreenPoint(levelButton.transform.position));

			GameObject go = Instantiate(particle, origin, particle.transform.localRotation);
			Vector3 endPosition = Vector3.zero;

			MemoryShardUIController sh = WindowManager.Instance.CurrentWindow.GameObject.GetComponentInChildren<MemoryShardUIController>();
			// The end point is the shard icon found under the current window, so that window must
			// contain a MemoryShardUIController.
			endPosition = sh.shardIconTransform.position;

			Vector3 middlePoint = Vector3.Lerp(origin, endPosition, 0.5f);
			// This path bends sideways by 0.5 on x instead of arcing upward.
			middlePoint = new Vector3(middlePoint.x + 0.5f, middlePoint.y, middlePoint.z);

			Vector3[] path = { origin, middlePoint, endPosition };

			// Tweens a Catmull-Rom curve through the three points with 10 samples per segment.
			// InCubic starts slowly and speeds up toward the icon.
			go.transform.DOPath(path, timeToReach, PathType.CatmullRom, PathMode.Full3D, 10)
				.SetEase(Ease.InCubic)
				.OnComplete(() => {
					if (OnMemoryShardRewardReached != null) {
						OnMemoryShardRewardReached();
					}

					Destroy(gameObject, 2f);

					AudioEventsBroadcaster.SendAudioEvent("UI_ShardReward_launched");

					if (OnAddedMemoryShard != null) {
						OnAddedMemoryShard();
					}

					LaunchFinishAsyncExecution();
				});
			
			return true;
		}

		void MoveParticles(float delayTime, float timeToReach, Transform origin, Vector3 middlePoint, Vector3 destination, bool moveCameraToHeroic, bool returnCameraFromHeroic)
		{
			// The particle first rises 1.5 units in a 0.2 second linear tween. The arc only starts
			// from its completion callback.
			Vector3 up = new Vector3(origin.position.x, origin.position.y + 1.5f, origin.position.z);

			Vector3[] pathUp = { origin.position, up };

			origin.DOPath(pathUp, 0.2f, PathType.CatmullRom, PathMode.Full3D, 10).SetEase(Ease.Linear).OnComplete(() => {
				StartCoroutine(MoveToHeroic(delayTime, timeToReach, origin, middlePoint, destination, moveCameraToHeroic, returnCameraFromHeroic));
			});
		}

		/// <summary>
		/// The arc begins 0.5 above the lifted position and ends 0.45 above the heroic button. The
		/// camera pan starts 0.35 seconds into the arc, aimed at the node distance for the heroic
		/// button's levelNumber minus one.
		/// </summary>
		IEnumerator MoveToHeroic(float delayTime, float timeToReach, Transform origin, Vector3 middlePoint, Vector3 destination, bool moveCameraToHeroic, bool returnCameraFromHeroic)
		{
			yield return new WaitForSeconds(delayTime);

			if (MapController.IsInstanceValid) {
				Vector3 up = new Vector3(origin.position.x, origin.position.y + 0.5f, origin.position.z);
				Vector3 heroic = new Vector3(destination.x, destination.y + 0.45f, destination.z);

				Vector3[] path = { up, middlePoint, heroic };

				origin.DOPath(path, timeToReach, PathType.CatmullRom, PathMode.Full3D, 10)
					.SetEase(Ease.InCubic)
					.OnComplete(() => {
						StartCoroutine(LaunchParticle(heroic, returnCameraFromHeroic));
					});

				if (!MapController.IsInstanceValid) {
					Debug.LogWarning("MapFSM IS NO INSTANCED");
					yield break;
				}

				//Find heroic tower
				PathDrawerPlanet planetPathDrawer = MapController.Instance.pathDrawer as PathDrawerPlanet;

				if (planetPathDrawer == null) {
					Debug.LogError("Path drawer is not PlanetPathDrawer or is null.");
				} else {
					heroicLevelButton = planetPathDrawer.NextHeroicLevelButton;
				}

				if (moveCameraToHeroic) {
					yield return new WaitForSeconds(0.35f);

					if (MapController.IsInstanceValid) {
						MapController.Instance.moveCameraBehaviour.StartAutoMove(DordaTo.Instance.configuration.progression.GetNodeDistance(MapController.Instance.pathDrawer.name, heroicLevelButton.levelNumber - 1));
					}
				}
			}
		}

		IEnumerator LaunchParticle(Vector3 destination, bool returnCameraFromHeroic)
		{
			// Parented under this object, so it is destroyed along with it.
			GameObject go = Instantiate(particleCollect, destination, Quaternion.identity);
			go.transform.SetParent(this.transform);

			AudioEventsBroadcaster.SendAudioEvent("UI_ShardReward_reached");

			// When returning, it waits 1.1 seconds and subscribes before starting the pan back to
			// currentLevel, so the move-ended event is caught. Input is re-enabled once the pan
			// starts, not when it ends.
			if (returnCameraFromHeroic) {
				yield return new WaitForSeconds(1.1f);

				if (MapController.IsInstanceValid) {
					MovePathCameraBehaviour.OnAutoMovingEnded += AfterReturnToNode_OnAutoMovingEnded;
					MapController.Instance.moveCameraBehaviour.StartAutoMove(DordaTo.Instance.configuration.progression.GetNodeDistance(MapController.Instance.pathDrawer.name, currentLevel));
				} else {
					Debug.LogError("MapFSM IS NO INSTANCED");
				}
			} else {
				animationEnded = true;
			}

			if (MapController.IsInstanceValid) {
				MapController.Instance.EnableInput(this);
			}
		}

		/// <summary>
		/// Unsubscribes on first call so it handles a single return pan. The event's argument is
		/// ignored.
		/// </summary>
		void AfterReturnToNode_OnAutoMovingEnded(bool obj)
		{
			MovePathCameraBehaviour.OnAutoMovingEnded -= AfterReturnToNode_OnAutoMovingEnded;
			animationEnded = true;
		}

		/// <summary>
		/// Reactivates the map camera, stops this component's coroutines and drops the static event
		/// subscription, so a destroyed component is not called back.
		/// </summary>
		void OnDestroy()
		{
			if (MapController.IsInstanceValid && MapController.Instance.cameraMap != null) {
				MapController.Instance.cameraMap.gameObject.SetActive(true);
			}

			StopAllCoroutines();
			MovePathCameraBehaviour.OnAutoMovingEnded -= AfterReturnToNode_OnAutoMovingEnded;
		}

		bool IsRunningTutorial()
		{
			TutorialsManager tutorialsManager = GetTutorialsManager();

			if (tutorialsManager == null) {
				return false;
			}

			return tutorialsManager.IsPlayingTutorial();
		}

		/// <summary>
		/// Caches the tutorials manager on first use. The result stays null while DordaTo is not
		/// valid, and IsRunningTutorial then reports no tutorial.
		/// </summary>
		TutorialsManager GetTutorialsManager()
		{
			// Caches the tutorials manager on first use. The result stays null while DordaTo is
			// not valid, and IsRunningTutorial then reports no tutorial.
			if (tutorialsManager == null && DordaTo.IsInstanceValid) {
				tutorialsManager = DordaTo.Instance.tutorialsManager;
			}
			return tutorialsManager;
		}
		#endregion
	}
}
